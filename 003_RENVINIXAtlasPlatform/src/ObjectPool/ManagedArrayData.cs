using RENVINIX.Atlas.Api;
using System;
using RENVINIX.Atlas.Api.ObjectPool;
#if GXDEBUG
#endif

namespace RENVINIX.Atlas.Platform.ObjectPool
{
    internal sealed class ManagedArrayData<T> : ArrayData<T>, IManagedArrayData<T>
    {
        public ManagedArrayData(int maxSize)
            : base(maxSize)
        {
            Identifier = Guid.NewGuid();
        }

        public event EventHandler<EventArgs> Released;

        public bool IsReleased
        {
            get;
            set;
        }

        public Guid Identifier
        {
            get;
            private set;
        }

        public void Release()
        {
            if (IsReleased)
            {
                return;
            }

            IsReleased = true;

            Released?.Invoke(this, EventArgs.Empty);
        }

        public void Reset()
        {
            Clear();
            IsReleased = false;
        }
    }
}
