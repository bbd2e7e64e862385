using System;

namespace RENVINIX.Atlas.Api.Data.SQLite
{
    /// <summary>
    /// The SQLite live-session settings: where live sessions are cached and whether a recorded
    /// session is deleted when it closes.
    /// </summary>
    public interface ISqliteConfigurationReaderWriter
    {
        event EventHandler DeleteSessionOnCloseChanged;

        event EventHandler LiveSessionCachePathChanged;

        bool GetDeleteSessionOnClose();

        string GetLiveSessionCachePath();

        void SetDeleteSessionOnClose(bool deleteRecordedSessionOnClose);

        void SetLiveSessionCachePath(string newPath);
    }
}
