using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Data.SQLite
{
    /// <summary>
    /// Sent when the folder that caches live sessions changes; carries the new path.
    /// </summary>
    public sealed class LiveSessionCachePathChanged : SignalBase<string>
    {
        public LiveSessionCachePathChanged(string liveSessionCachePath) : base(liveSessionCachePath)
        {
        }
    }
}
