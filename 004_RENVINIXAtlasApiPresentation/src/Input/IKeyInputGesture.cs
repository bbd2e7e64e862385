/*
 * An input gesture that also exposes its key and modifier keys.
 */
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public interface IKeyInputGesture : IInputGesture
    {
        Key Key { get; }

        ModifierKeys Modifiers { get; }
    }
}
