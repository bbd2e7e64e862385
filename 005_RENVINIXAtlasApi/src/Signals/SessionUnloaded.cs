using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Workflows;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// A session was successfully unloaded.
    /// </summary>
    public sealed class SessionUnloaded : SignalBase<ISessionUnloadRequest>
    {
        /// <summary>
        /// Sent only after the unload has succeeded.
        /// </summary>
        public SessionUnloaded(ISessionUnloadRequest data) : base(data)
        {
        }
    }
}
