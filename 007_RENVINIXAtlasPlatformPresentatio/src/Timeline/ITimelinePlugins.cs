/*
 * Creates the timeline view through a single call.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Timeline
{
    internal interface ITimelinePlugins
    {
        void CreateTimelineView();
    }
}
