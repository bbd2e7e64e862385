/*
 * A drop target that records only a target index, stored as given with no range check.
 */
namespace RENVINIX.Atlas.Api.Presentation
{
    public sealed class DropTarget : IDropTarget
    {

        public DropTarget(int targetIndex)
        {
            TargetIndex = targetIndex;
        }

        public int TargetIndex { get; set; }
    }
}
