/*
 * Event arguments that carry one MaximumUpdateIntervals instance. The constructor stores it as
 * given, with no null check, and it is then read-only.
 */
using System;
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Api.Presentation.Configuration
{
    public class MaximumUpdateIntervalsChangedEventArgs : EventArgs
    {
        public MaximumUpdateIntervalsChangedEventArgs(MaximumUpdateIntervals maximumUpdateIntervals)
        {
            MaximumUpdateIntervals = maximumUpdateIntervals;
        }

        public MaximumUpdateIntervals MaximumUpdateIntervals { get; }
    }
}
