/*
 * Passed optionally to IDroppable.Drop; it carries a settable target index.
 */
namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDropTarget
    {
        int TargetIndex { get; set; }
    }
}
