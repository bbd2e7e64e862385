/*
 * Contract for creating drag and drop behaviors for framework elements.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public interface IBehaviourFactory
    {
        FrameworkElementDragBehavior CreateDragBehavior();
        FrameworkElementDropBehavior CreateDropBehavior();
    }
}
