namespace RENVINIX.Atlas.Api.Presentation.Timeline
{
    /// <summary>
    /// The view that shows the timeline, set on the <see cref="ITimelineManager"/>.
    /// </summary>
    public interface ITimelineView
    {
    }
}
