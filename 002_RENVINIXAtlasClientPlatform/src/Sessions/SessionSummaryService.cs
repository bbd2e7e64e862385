/*
 * Finds the summary of one session by asking each checked and enabled data source in turn,
 * database connections first and folder connections after. The first source that returns a summary
 * wins, and that summary is wrapped in a SessionSummary. If no source has one, null is returned.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    internal sealed class SessionSummaryService : ISessionSummaryService
    {
        public SessionSummaryService(IDataConnectionController dataConnectionController, IFileSessionWatcherService fileSessionWatcherService)
        {
            this.dataConnectionController = dataConnectionController;
            this.fileSessionWatcherService = fileSessionWatcherService;
        }

        public ISessionSummary GetSessionSummary(SELNEVO.Core.SessionKey sessionKey)
        {
            return GetSessionSummary(GetDataSourceAggregate(), sessionKey);
        }

        private IEnumerable<IDataSource> GetDataSourceAggregate()
        {
            // Both filters are lazy, so the connection lists and their flags are read during the
            // search in each GetSessionSummary call.
            var databaseDataSources = dataConnectionController.DataConnections.Where(a => a.IsChecked && a.IsEnabled);
            var folderDataSources = fileSessionWatcherService.FolderConnections.Where(a => a.IsChecked && a.IsEnabled);
            IEnumerable<IDataSource> dataSourceAggregate = databaseDataSources.Concat<IDataSource>(folderDataSources);
            return dataSourceAggregate;
        }

        private static ISessionSummary GetSessionSummary(IEnumerable<IDataSource> dataSources, SELNEVO.Core.SessionKey sessionKey)
        {
            // Stops at the first hit, so later sources are not queried; with no qualifying sources
            // the loop body never runs.
            foreach (var dataSource in dataSources)
            {
                var session = dataSource.GetSessionSummary(sessionKey);
                if (session != null)
                {
                    return new SessionSummary(session);
                }
            }

            return null;
        }

        private readonly IDataConnectionController dataConnectionController;

        private readonly IFileSessionWatcherService fileSessionWatcherService;
    }
}
