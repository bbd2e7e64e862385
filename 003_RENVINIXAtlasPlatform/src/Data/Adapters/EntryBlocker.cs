using System;
using System.Threading;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Counts the callers that block entry; entry is blocked while at least one block is held.
    /// </summary>
    internal sealed class EntryBlocker
    {
        private int blockCount;

        public bool Blocked => Volatile.Read(ref this.blockCount) > 0;

        /// <summary>
        /// Blocks entry until the returned object is disposed.
        /// </summary>
        public IDisposable Block()
        {
            Interlocked.Increment(ref this.blockCount);
            return new Releaser(this);
        }

        private sealed class Releaser : IDisposable
        {
            private EntryBlocker owner;

            public Releaser(EntryBlocker owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                var blocker = Interlocked.Exchange(ref this.owner, null);
                if (blocker != null)
                {
                    Interlocked.Decrement(ref blocker.blockCount);
                }
            }
        }
    }
}
