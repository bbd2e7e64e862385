using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Platform.Recorders.Extensions
{
    internal sealed partial class FreeDiskSpaceMonitorRecorderExtension
    {
        /// <summary>
        /// Watches the disk the recorder writes to while it records. A SQLite recorder's data
        /// source is its file; a SQL Server recorder's is a stored connection, watched at its root
        /// path when it has one. On low space the recorder can be stopped with auto record off.
        /// </summary>
        private void OnRecorderStatusChanged(object sender, ValueChangedEventArgs<DataSourceState> e)
        {
            if (e.NewValue != DataSourceState.Recording)
            {
                freeDiskSpaceMonitor.StopMonitoring(recorder.InstanceIdentifier);
                return;
            }

            var connection = connectionManager.GetDatabaseConnections(false).FirstOrDefault(MatchesRecorderDataSource);
            var pathToWatch = connection == null ? recorder.DataSource : connection.RootPath;

            if (string.IsNullOrEmpty(pathToWatch))
            {
                return;
            }

            freeDiskSpaceMonitor.StartMonitoring(recorder.StopRecordingAndDisableAutoRecord, pathToWatch, recorder.Name, recorder.InstanceIdentifier);
        }
    }
}
