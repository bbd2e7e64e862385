/*
 * The four page changes: activated, added, removed or renamed.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.EventArguments;

public enum PageEventAction
{
    Activated,
    Added,
    Removed,
    Renamed,
}
