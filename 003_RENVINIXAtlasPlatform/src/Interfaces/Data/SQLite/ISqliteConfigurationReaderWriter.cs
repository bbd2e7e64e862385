using System;

namespace RENVINIX.Atlas.Api.Data.SQLite
{
    /// <summary>
    /// Reads and writes the session-data library's SQLite settings: whether recorded sessions are
    /// deleted on close, and where live sessions are cached. Each setting raises its Changed event
    /// when it changes.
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
