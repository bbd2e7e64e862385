using System;
using System.Threading;

namespace RENVINIX.Atlas.Platform.Data.Utilities
{
    /// <summary>
    /// Blocked is true while any scope returned by Block is open; handlers check it to skip
    /// re-entrant work.
    /// </summary>
    internal sealed class EntryBlocker
    {
        private int count;

        public bool Blocked => Volatile.Read(ref count) > 0;

        public IDisposable Block()
        {
            Interlocked.Increment(ref count);
            return new Scope(this);
        }

        private sealed class Scope : IDisposable
        {
            private EntryBlocker owner;

            public Scope(EntryBlocker owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                var blocker = Interlocked.Exchange(ref owner, null);
                if (blocker != null)
                {
                    Interlocked.Decrement(ref blocker.count);
                }
            }
        }
    }
}
