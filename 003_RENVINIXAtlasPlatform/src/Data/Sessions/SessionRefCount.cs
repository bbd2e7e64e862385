/*
 * A reference counter that starts at one, counting its creator, and is raised or lowered
 * atomically through Interlocked.
 */
using System.Threading;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal class SessionRefCount
    {
        private int count = 1;

        public int Count
        {
            get { return count; }
        }

        public void Decrement()
        {
            Interlocked.Decrement(ref count);
        }

        public void Increment()
        {
            Interlocked.Increment(ref count);
        }
    }
}
