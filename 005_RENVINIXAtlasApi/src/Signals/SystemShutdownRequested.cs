using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies the system of an external shutdown request.
    /// The source may be the user or the operating system.
    /// </summary>
    public sealed class SystemShutdownRequested : SignalBase
    {
        /// <summary>
        /// Carries no payload; the request may come from the user or the operating system.
        /// </summary>
        public SystemShutdownRequested()
        {

        }
    }
}
