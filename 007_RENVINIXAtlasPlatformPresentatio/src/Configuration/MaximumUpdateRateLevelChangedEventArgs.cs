using System;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    internal sealed class MaximumUpdateRateLevelChangedEventArgs : EventArgs
    {
        public MaximumUpdateRateLevelChangedEventArgs(MaximumUpdateInterval maximumUpdateIntervals)
        {
            this.MaximumUpdateIntervals = maximumUpdateIntervals;
        }

        public MaximumUpdateInterval MaximumUpdateIntervals { get; }
    }
}
