/*
 * A drag source naming its data types and removing dragged items.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDraggable
    {
        Type[] DataTypes { get; }

        void Remove(Object i);
    }
}
