/*
 * Attaches to a recorder by keeping a reference to it and subscribing to its status-change event,
 * and holds a connection manager and a free disk space monitor for use with that recorder.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Properties;
using RENVINIX.Atlas.Api.Recorders;

using SELNEVO.RTA.Model;


namespace RENVINIX.Atlas.Platform.Recorders.Extensions
{
    internal sealed partial class FreeDiskSpaceMonitorRecorderExtension : IRecorderExtension
    {
        private readonly IConnectionManager connectionManager;
        private readonly IFreeDiskSpaceMonitor freeDiskSpaceMonitor;

        private IRecorder recorder;

        public FreeDiskSpaceMonitorRecorderExtension(IConnectionManager connectionManager, IFreeDiskSpaceMonitor freeDiskSpaceMonitor)
        {
            this.connectionManager = connectionManager;
            this.freeDiskSpaceMonitor = freeDiskSpaceMonitor;
        }

        public void ApplyTo(IRecorder recorder)
        {
            // The recorder is stored before subscribing because MatchesRecorderDataSource reads
            // recorder.DataSource, so using it before ApplyTo would throw on a null recorder.
            this.recorder = recorder;
            this.recorder.RecorderStatusChanged += OnRecorderStatusChanged;
        }
        /// <summary>
        /// Predicate for database connections that is true when the connection's identifier equals
        /// the attached recorder's data source.
        /// </summary>
        private bool MatchesRecorderDataSource(IDatabaseConnection x) => x.Identifier == recorder.DataSource;
    }
}
