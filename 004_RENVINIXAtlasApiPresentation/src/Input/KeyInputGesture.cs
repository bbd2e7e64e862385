/*
 * An immutable pairing of a WPF key with its modifier keys, set once in the constructor.
 */
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public class KeyInputGesture : IKeyInputGesture
    {
        public KeyInputGesture(Key key, ModifierKeys modifiers)
        {
            this.Key = key;
            this.Modifiers = modifiers;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }
    }
}
