using System;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    /// <summary>
    /// A key press received by a view model, matched against the gestures of the registered commands.
    /// </summary>
    public class KeyInputInfo : EventArgs, IInputInfo, IKeyInputGesture
    {
        public KeyInputInfo(Guid viewModelId, Key key, ModifierKeys modifiers)
        {
            this.ViewModelId = viewModelId;
            this.Key = key;
            this.Modifiers = modifiers;
        }

        public Guid CommandId { get; set; }

        public bool IsSuppressed { get; set; }

        public Guid ViewModelId { get; }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }
    }
}
