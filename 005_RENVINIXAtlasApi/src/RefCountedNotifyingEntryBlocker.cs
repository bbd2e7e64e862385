using System;
using System.Threading;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Blocked while any handle returned by Enter is held; raises Unblocked when the last handle is
    /// released.
    /// </summary>
    public sealed class RefCountedNotifyingEntryBlocker
    {
        private int count;

        public event EventHandler Unblocked;

        public bool Blocked => Volatile.Read(ref count) > 0;

        public IDisposable Enter()
        {
            Interlocked.Increment(ref count);
            return new Entry(this);
        }

        private void Exit()
        {
            if (Interlocked.Decrement(ref count) == 0)
            {
                Unblocked?.Invoke(this, EventArgs.Empty);
            }
        }

        private sealed class Entry : IDisposable
        {
            private RefCountedNotifyingEntryBlocker owner;

            public Entry(RefCountedNotifyingEntryBlocker owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref owner, null)?.Exit();
            }
        }
    }
}
