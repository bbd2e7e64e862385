using System;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// The pair of display refresh intervals of an update-rate level: the longer (from the lower
    /// rate) and the shorter (from the higher rate).
    /// </summary>
    internal sealed class MaximumUpdateInterval
    {
        public MaximumUpdateInterval(TimeSpan minimumUpdateInterval, TimeSpan maximumUpdateInterval)
        {
            this.MinimumUpdateInterval = minimumUpdateInterval;
            this.MaximumInterval = maximumUpdateInterval;
        }

        public TimeSpan MinimumUpdateInterval { get; }

        public TimeSpan MaximumInterval { get; }
    }
}
