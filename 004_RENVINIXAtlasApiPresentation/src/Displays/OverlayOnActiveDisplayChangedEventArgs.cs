using System;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Tells whether a dialog is now open over the active display.
    /// </summary>
    public sealed class OverlayOnActiveDisplayChangedEventArgs : EventArgs
    {
        public OverlayOnActiveDisplayChangedEventArgs(bool isDialogOpenOnActiveDisplay)
        {
            IsDialogOpenOnActiveDisplay = isDialogOpenOnActiveDisplay;
        }

        public bool IsDialogOpenOnActiveDisplay { get; }
    }
}
