/*
 * A tree node with a child collection, expansion and selection state, and a settable depth level.
 */
namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IHierarchicalItem
    {
        DeferredNotificationObservableCollection<IHierarchicalItem> Children { get; }

        bool HasChildren { get; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        int Level { get; set; }
    }
}
