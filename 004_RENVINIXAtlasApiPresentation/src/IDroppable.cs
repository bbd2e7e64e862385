using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDroppable
    {
        /// <summary>
        /// All types that can be dropped into a collection.
        /// </summary>
        Type[] DataTypes { get; }

        /// <summary>
        /// Puts the data into collection.
        /// </summary>
        bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false);
    }
}
