using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// A signal to initiate the <see cref="Data.Sessions.SessionReference"/> copy .sar archive uri to clipboard.
    /// </summary>
    public sealed class SessionReferenceCopy : SignalBase
    {
    }
}
