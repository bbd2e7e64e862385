using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// An item an item cache hands out again once it has been released.
    /// </summary>
    public interface ICacheableItem
    {
        event EventHandler<EventArgs> Released;

        int MaxLength { get; }

        void Realloc(int maxLength);

        void Release();

        void Reset();
    }
}
