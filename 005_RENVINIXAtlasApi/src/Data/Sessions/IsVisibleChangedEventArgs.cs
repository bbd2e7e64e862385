using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Carries the new visibility of a composite session.
    /// </summary>
    public class IsVisibleChangedEventArgs : EventArgs
    {
        public IsVisibleChangedEventArgs(bool isVisible)
        {
            this.IsVisible = isVisible;
        }

        public bool IsVisible { get; }
    }
}
