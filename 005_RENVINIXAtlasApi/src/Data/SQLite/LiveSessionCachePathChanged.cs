using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Data.SQLite
{
    /// <summary>
    /// Sent with the new path when the live session cache path changes.
    /// </summary>
    public sealed class LiveSessionCachePathChanged : SignalBase<string>
    {
        public LiveSessionCachePathChanged(string data) : base(data)
        {
        }
    }
}
