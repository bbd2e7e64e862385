/*
 * Event data that pairs an old and a new ITimelineView, storing both exactly as passed to the
 * constructor, with no null checks.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Timeline
{
    public sealed class TimelineViewChangedEventArgs : EventArgs
    {
        //--------------------------------------------------------------------
        #region Constructors

        public TimelineViewChangedEventArgs(ITimelineView oldTimelineView, ITimelineView newTimelineView)
        {
            this.OldTimelineView = oldTimelineView;
            this.NewTimelineView = newTimelineView;
        }

        #endregion

        //--------------------------------------------------------------------
        #region Properties

        public ITimelineView NewTimelineView { get; private set; }
        /// <summary>
        /// Both setters are private and only the constructor assigns them, so the pair stays fixed
        /// once built.
        /// </summary>
        public ITimelineView OldTimelineView { get; private set; }

        #endregion
    }
}
