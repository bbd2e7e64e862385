/*
 * Wraps any object for dragging; DataTypes builds a new single-entry array naming DraggableObject
 * on each read.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public class DraggableObject : IDraggable
    {
        public DraggableObject(object draggable)
        {
            Draggable = draggable;
        }

        public Type[] DataTypes { get { return new Type[] { typeof(DraggableObject) }; } }

        public object Draggable { get; set; }

        public void Remove(object i)
        {
        }
    }
}
