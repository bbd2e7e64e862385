/*
 * Turns SQLite configuration change events into signals on the signal bus. Initialize subscribes
 * to the reader/writer's two change events. Each handler then reads the current setting back from
 * the reader/writer and sends it in a matching signal. Initialize has to run after the
 * reader/writer can accept subscriptions, which for the shown reader/writer means after core
 * initialisation. Each call adds another subscription, so calling it twice sends every signal
 * twice.
 */
namespace RENVINIX.Atlas.Platform.Data.SQLite
{
    using System;
    using Api.Data.SQLite;
    using Api.Core.Diagnostics;
    using Api.Core.Signals;

    internal class SqliteConfigurationService : ISqliteConfigurationService
    {
        /// <summary>
        ///     The <see cref="ILogger" /> for this class.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        ///     Gets the Sqlite configuration reader/writer.
        /// </summary>
        private readonly ISqliteConfigurationReaderWriter sqliteConfigurationReaderWriter;

        /// <summary>
        ///     Gets the signal bus.
        /// </summary>
        private readonly ISignalBus signalBus;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SqliteConfigurationService" /> class.
        /// </summary>
        public SqliteConfigurationService(ISqliteConfigurationReaderWriter sqliteConfigurationReaderWriter,
                                          ISignalBus signalBus,
                                          ILogger logger)
        {
            this.sqliteConfigurationReaderWriter = sqliteConfigurationReaderWriter;
            this.signalBus = signalBus;
            this.logger = logger;
        }

        /// <summary>
        /// Both handlers stay attached for the lifetime of the reader/writer, since no unsubscribe
        /// exists.
        /// </summary>
        public void Initialize()
        {
            sqliteConfigurationReaderWriter.DeleteSessionOnCloseChanged += HandleDeleteSessionOnCloseChanged;
            sqliteConfigurationReaderWriter.LiveSessionCachePathChanged += HandleLiveSessionCachePathChanged;
        }

        private void HandleDeleteSessionOnCloseChanged(object sender, EventArgs e)
        {
            // The event carries plain EventArgs, so the new value is read back from the
            // reader/writer when the event is handled.
            signalBus.Send(new DeleteSessionOnCloseChanged(sqliteConfigurationReaderWriter
                                                               .GetDeleteSessionOnClose()));
        }

        private void HandleLiveSessionCachePathChanged(object sender, EventArgs e)
        {
            // Same pattern as above: the path sent is whatever the reader/writer returns at that
            // moment.
            signalBus.Send(new LiveSessionCachePathChanged(
                sqliteConfigurationReaderWriter.GetLiveSessionCachePath()));
        }
    }
}
