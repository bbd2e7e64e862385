using System;

namespace RENVINIX.Atlas.Api.Presentation.Timeline
{
    /// <summary>
    /// Represents a service which retrieves and tracks the Timeline view object
    /// if it has been created and displayed.
    /// </summary>
    public interface ITimelineManager
    {
        /// <summary>
        /// Triggered when the Timeline View is changed.
        /// </summary>
        event EventHandler<TimelineViewChangedEventArgs> TimelineViewChanged;

        /// <summary>
        /// Gets the timeline view.
        /// </summary>
        ITimelineView TimelineView { get; }

        /// <summary>
        /// Replaces the tracked timeline view, which raises TimelineViewChanged.
        /// </summary>
        void SetTimelineView(ITimelineView view);
    }
}
