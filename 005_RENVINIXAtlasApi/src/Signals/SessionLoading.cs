using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Workflows;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal is fired while <see cref="Data.Sessions.SessionController"/> is loading a <see cref="Data.Sessions.Session"/>.
    /// </summary>
    public sealed class SessionLoading : SignalBase<ISessionLoadRequest>
    {
        /// <param name="data">A ISessionLoadRequest value.</param>
        public SessionLoading(ISessionLoadRequest data) : base(data)
        {
        }
    }
}
