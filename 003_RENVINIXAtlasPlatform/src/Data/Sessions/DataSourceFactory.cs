/*
 * Builds the platform's data source objects: a database source, an indexed folder source, a
 * transient files source, a transient folder source and a service source. Each create call
 * constructs a new instance from the caller's arguments plus collaborators injected once through
 * the constructor, so all sources made by one factory share the same logger, signal bus and
 * services. Each kind receives only the subset of collaborators it uses. The factory keeps no
 * state beyond these read-only references, so the create methods can be called in any order and
 * any number of times.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Platform.Data.DataSource;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Data.Sessions;

/// <summary>
/// Excluded from code coverage measurement; its members only wire dependencies into constructors.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class DataSourceFactory : IDataSourceFactory
{
    private readonly IConnectionManager connectionManager;

    private readonly ISqliteFileProcessor sqliteFileProcessor;

    private readonly IPerformanceSettingsProvider performanceSettingsProvider;

    /// <summary>
    /// Shared by both folder-based sources, which receive it alongside the file system provider and
    /// file session service.
    /// </summary>
    private readonly IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory;

    private readonly ISessionManagerAdapter sessionManagerAdapter;

    private readonly ISignalBus signalBus;

    private readonly IFileSessionService fileSessionService;

    private readonly IFileSystemProvider fileSystemProvider;

    private readonly ILogger logger;

    private readonly ISessionQueryService sessionQueryService;

    private readonly IServiceSessionQueryService serviceSessionQueryService;

    public DataSourceFactory(
        ISessionQueryService sessionQueryService,
        IServiceSessionQueryService serviceSessionQueryService,
        ILogger logger,
        IFileSessionService fileSessionService,
        IFileSystemProvider fileSystemProvider,
        IConnectionManager connectionManager,
        ISqliteFileProcessor sqliteFileProcessor,
        IPerformanceSettingsProvider performanceSettingsProvider,
        IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory,
        ISessionManagerAdapter sessionManagerAdapter,
        ISignalBus signalBus)
    {
        this.sessionQueryService = sessionQueryService;
        this.serviceSessionQueryService = serviceSessionQueryService;
        this.logger = logger;
        this.fileSessionService = fileSessionService;
        this.fileSystemProvider = fileSystemProvider;
        this.connectionManager = connectionManager;
        this.sqliteFileProcessor = sqliteFileProcessor;
        this.performanceSettingsProvider = performanceSettingsProvider;
        this.progressSessionProcessingStatusUpdateFactory = progressSessionProcessingStatusUpdateFactory;
        this.sessionManagerAdapter = sessionManagerAdapter;
        this.signalBus = signalBus;
    }

    /// <summary>
    /// The database source is handed the performance settings provider object itself, whereas the
    /// service source below only receives one value read from it.
    /// </summary>
    public IDatabaseDataSource CreateDatabaseDataSource(IDatabaseConnection databaseConnection)
    {
        return new DatabaseDataSource(databaseConnection, sessionQueryService, logger, sessionManagerAdapter, performanceSettingsProvider, signalBus);
    }

    /// <summary>
    /// The name, path and both processing flags pass unchanged into the indexed folder source,
    /// together with the connection manager and SQLite file processor that only this kind receives.
    /// </summary>
    public IFolderDataSource CreateFolderDataSource(
        string name,
        string path,
        bool processAssociates,
        bool processSubfolders)
    {
        return new IndexedFolderDataSource(name, path, processAssociates, processSubfolders, sessionQueryService, logger, fileSystemProvider, fileSessionService, connectionManager, sqliteFileProcessor, progressSessionProcessingStatusUpdateFactory, signalBus);
    }

    /// <summary>
    /// Needs no path or name at creation; it gets only logging, file session, file system and
    /// signal collaborators.
    /// </summary>
    public ITransientFilesDataSource CreateTransientFileDataSource()
    {
        return new TransientFilesDataSource(logger, fileSessionService, fileSystemProvider, signalBus);
    }

    public ITransientFolderDataSource CreateTransientFolderDataSource(string path)
    {
        return new TransientFolderDataSource(logger, progressSessionProcessingStatusUpdateFactory, fileSystemProvider, fileSessionService, path, signalBus);
    }

    public IServiceDataSource CreateServiceDataSource(IServiceConnection serviceConnection)
    {
        // The session query limit is read from the settings on each call, so a source created
        // after a settings change gets the new limit, while earlier sources were constructed with
        // the older value.
        return new ServiceDataSource(logger, serviceConnection, serviceSessionQueryService, performanceSettingsProvider.GetSessionQueryLimit(), signalBus);
    }
}
