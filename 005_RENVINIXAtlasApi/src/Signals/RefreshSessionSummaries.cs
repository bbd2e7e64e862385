using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to request the session previews are updated.
    /// </summary>
    public sealed class RefreshSessionSummaries : SignalBase
    {
    }
}
