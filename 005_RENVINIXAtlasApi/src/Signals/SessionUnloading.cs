using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Workflows;


namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// This is current not used. It is sent prior to a session being unloaded.
    /// </summary>
    public sealed class SessionUnloading : SignalBase<ISessionUnloadRequest>
    {
        /// <summary>
        /// Sent before the unload, with the same request type as SessionUnloaded.
        /// </summary>
        public SessionUnloading(ISessionUnloadRequest data) : base(data)
        {
        }
    }
}
