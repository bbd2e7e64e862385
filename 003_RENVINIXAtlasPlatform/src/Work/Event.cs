using System.Threading;

namespace RENVINIX.Atlas.Platform.Work
{
    /// <summary>
    /// A thread-safe on/off flag kept in a field of the work queue. It is a struct, so it must
    /// stay in a field and never be copied.
    /// </summary>
    internal struct Event
    {
        private int state;

        public bool IsSet()
        {
            return Volatile.Read(ref state) == 1;
        }

        public void Set()
        {
            Interlocked.Exchange(ref state, 1);
        }

        public void Reset()
        {
            Interlocked.Exchange(ref state, 0);
        }

        public void Update(bool value)
        {
            Interlocked.Exchange(ref state, value ? 1 : 0);
        }

        /// <summary>
        /// Returns true only for the caller that changed the flag from unset to set.
        /// </summary>
        public bool SetOnlyIfNotSet()
        {
            return Interlocked.CompareExchange(ref state, 1, 0) == 0;
        }
    }
}
