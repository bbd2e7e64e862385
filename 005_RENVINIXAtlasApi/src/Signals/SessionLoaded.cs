using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Workflows;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal of <see cref="SessionLoaded"/> type sends a <see cref="ISessionLoadResult"/> to the system.
    /// </summary>
    public sealed class SessionLoaded : SignalBase<ISessionLoadResult>
    {
        /// <param name="data">A ISessionLoadResult value.</param>
        public SessionLoaded(ISessionLoadResult data) : base(data)
        {
        }
    }
}
