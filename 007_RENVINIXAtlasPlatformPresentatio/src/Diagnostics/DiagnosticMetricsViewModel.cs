/*
 * Edits the diagnostics metrics settings. Every setting is held in a field and written straight
 * into the Diagnostics/Metrics configuration section as its property setter runs, before change
 * notification. LoadConfiguration reads each stored value into its backing field and then
 * reassigns it through the property, so loading also writes the values back and raises
 * notifications. The list of metrics databases arrives separately: loading asks the connection
 * service to load on the task pool, and the ConnectionsRefreshed handler reselects the saved
 * database by friendly name on the dispatcher. Validity depends on one rule: SQL Race metrics
 * enabled with no database selected is an error, reported as a status message and through
 * IsValidChanged.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;

using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Diagnostics;

using System.Linq;

using Properties;

/// <summary>
/// IsValidChanged is raised only from ValidateSqlRaceMatricsDatabase.
/// </summary>
internal sealed class DiagnosticMetricsViewModel : ConfigurationViewModelBase, IDiagnosticMetricsViewModel
{
    /// <summary>
    /// Raised on every validation, even when validity has not changed, so handlers see repeated
    /// true or false values.
    /// </summary>
    public event EventHandler<Api.ValueChangedEventArgs<bool>>? IsValidChanged;

    /// <summary>
    /// Supplies DatabaseConnections and ConnectionsRefreshed. It is subscribed in the constructor
    /// and unsubscribed in OnDisposeManagedResources.
    /// </summary>
    private readonly IDatabaseConnectionConfigurationService connectionConfigurationService;

    /// <summary>
    /// TaskPool is used to trigger the connection load, and Dispatcher is used to apply refreshed
    /// connections to bound properties.
    /// </summary>
    private readonly IDispatcherSchedulerProvider schedulerProvider;

    /// <summary>
    /// Carries the validation result as an error status or a ready status.
    /// </summary>
    private readonly ISignalBus signalBus;

    #region Properties

    private string? csvMetricsOutputFilename;
    public string? CsvMetricsOutputFilename
    {
        get => csvMetricsOutputFilename;
        set
        {
            csvMetricsOutputFilename = value;
            // A null value is passed to the configuration service unchanged; the ! only silences
            // the nullable warning.
            WriteValue(PlatformResources.ConfigurationCsvMetricsOutputFilename, value!);
            NotifyPropertyChanged(nameof(CsvMetricsOutputFilename));
        }
    }

    private string? ipAddress;
    public string? IpAddress
    {
        get => ipAddress;
        set
        {
            ipAddress = value;
            WriteValue(PlatformResources.ConfigurationIPAddress, value!);
            NotifyPropertyChanged(nameof(IpAddress));
        }
    }

    private bool isAppInsightsEnabled;
    public bool IsAppInsightsEnabled
    {
        get => isAppInsightsEnabled;
        set
        {
            isAppInsightsEnabled = value;
            WriteValue(PlatformResources.ConfigurationAppInsightsMetricsEnabled, value);
            NotifyPropertyChanged(nameof(IsAppInsightsEnabled));
        }
    }

    /// <summary>
    /// Always reports availability, whatever the configuration holds.
    /// </summary>
    public bool IsAvailable => true;

    private bool isCsvMetrics;
    public bool IsCsvMetrics
    {
        get => isCsvMetrics;
        set
        {
            isCsvMetrics = value;
            WriteValue(PlatformResources.ConfigurationCsvMetricsEnabled, value);
            NotifyPropertyChanged(nameof(IsCsvMetrics));
        }
    }

    private bool isCsvMetricsOverwriteTarget;
    public bool IsCsvMetricsOverwriteTarget
    {
        get => isCsvMetricsOverwriteTarget;
        set
        {
            isCsvMetricsOverwriteTarget = value;
            WriteValue(PlatformResources.ConfigurationCsvMetricsOverwriteTargetEnabled, value);
            NotifyPropertyChanged(nameof(IsCsvMetricsOverwriteTarget));
        }
    }

    private bool isEnabled;
    public bool IsEnabled
    {
        get => isEnabled;
        set
        {
            isEnabled = value;
            WriteValue(PlatformResources.ConfigurationEnabled, value);
            NotifyPropertyChanged(nameof(IsEnabled));
        }
    }

    private bool isLoggerMetrics;
    public bool IsLoggerMetrics
    {
        get => isLoggerMetrics;
        set
        {
            isLoggerMetrics = value;

            WriteValue(PlatformResources.ConfigurationLoggerMetricsEnabled, value);
            NotifyPropertyChanged(nameof(IsLoggerMetrics));
        }
    }

    private bool isSqlRaceMetrics;
    public bool IsSqlRaceMetrics
    {
        get => isSqlRaceMetrics;
        set
        {
            isSqlRaceMetrics = value;
            WriteValue(PlatformResources.ConfigurationSQLRaceMetricsEnabled, value);
            // Validity depends on this flag together with the selected database, so changing the
            // flag revalidates.
            ValidateSqlRaceMatricsDatabase();
            NotifyPropertyChanged(nameof(IsSqlRaceMetrics));
        }
    }

    private bool isSystemMetricsEnabled;
    public bool IsSystemMetricsEnabled
    {
        get => isSystemMetricsEnabled;
        set
        {
            isSystemMetricsEnabled = value;
            WriteValue(PlatformResources.ConfigurationSystemMetricsEnabled, value);
            NotifyPropertyChanged(nameof(IsSystemMetricsEnabled));
        }
    }

    private int metricsTimerInterval;
    public int MetricsTimerInterval
    {
        get => metricsTimerInterval;
        set
        {
            metricsTimerInterval = value;
            WriteValue(PlatformResources.ConfigurationMetricsTimerInterval, value);
            NotifyPropertyChanged(nameof(MetricsTimerInterval));
        }
    }

    private int port;
    public int Port
    {
        get => port;
        set
        {
            port = value;
            WriteValue(PlatformResources.ConfigurationPort, value);
            NotifyPropertyChanged(nameof(Port));
        }
    }

    private string? sqlRaceIpAddress;
    public string? SqlRaceIpAddress
    {
        get => sqlRaceIpAddress;
        set
        {
            sqlRaceIpAddress = value;
            WriteValue(PlatformResources.ConfigurationSQLRaceIPAddress, value!);
            NotifyPropertyChanged(nameof(SqlRaceIpAddress));
        }
    }

    private IDatabaseConnection? sqlRaceMetricsDatabase;
    public IDatabaseConnection? SqlRaceMetricsDatabase
    {
        get => sqlRaceMetricsDatabase;
        set
        {
            sqlRaceMetricsDatabase = value;
            // Only a non-null selection is written, so clearing the selection leaves the
            // previously stored friendly name in configuration.
            if (sqlRaceMetricsDatabase != null)
                WriteValue(PlatformResources.ConfigurationSQLRaceMetricsDatabase, sqlRaceMetricsDatabase.FriendlyName);
            // Changing the selection can make the settings valid or invalid, so it revalidates.
            ValidateSqlRaceMatricsDatabase();
            NotifyPropertyChanged(nameof(SqlRaceMetricsDatabase));
        }
    }

    /// <summary>
    /// Starts as an empty list from the constructor and is replaced wholesale on each connection
    /// refresh, never edited in place.
    /// </summary>
    private IReadOnlyList<IDatabaseConnection> sqlRaceMetricsDatabases;
    public IReadOnlyList<IDatabaseConnection> SqlRaceMetricsDatabases
    {
        get => sqlRaceMetricsDatabases;
        set
        {
            sqlRaceMetricsDatabases = value;
            NotifyPropertyChanged(nameof(SqlRaceMetricsDatabases));
        }
    }

    private int sqlRaceMetricsPort;
    public int SqlRaceMetricsPort
    {
        get => sqlRaceMetricsPort;
        set
        {
            sqlRaceMetricsPort = value;
            WriteValue(PlatformResources.ConfigurationSQLRaceMetricsPort, value);
            NotifyPropertyChanged(nameof(SqlRaceMetricsPort));
        }
    }

    #endregion

    /// <summary>
    /// Lets callers rerun the only validation rule on demand.
    /// </summary>
    public void ValidateProperties()
    {
        ValidateSqlRaceMatricsDatabase();
    }

    public DiagnosticMetricsViewModel(ISignalBus signalBus,
        IConfigurationService configurationService,
        IDatabaseConnectionConfigurationService connectionConfigurationService,
        IDispatcherSchedulerProvider schedulerProvider) : base(configurationService)
    {
        this.connectionConfigurationService = connectionConfigurationService;
        this.schedulerProvider = schedulerProvider;
        this.signalBus = signalBus;
        
        // Subscribed before anything triggers a connection load, so a refresh caused by
        // LoadConfiguration is not missed.
        this.connectionConfigurationService.ConnectionsRefreshed += HandleConnectionsRefreshed;
        // Gives bindings a non-null, empty list before the first refresh arrives.
        SqlRaceMetricsDatabases = new List<IDatabaseConnection>();

        Initialise();
    }

    protected override void InitialiseDefaults()
    {
        base.InitialiseDefaults();

        // Ensure we have configured all known availability options within the ConfigurationService
        ConfigurationService.RegisterDefaultValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics,
            PlatformResources.ConfigurationAppInsightsMetricsEnabled, true);
    }

    /// <summary>
    /// Each pair reads into the backing field through out, then reassigns the property, so the
    /// setter writes the value back and notifies. If a Try call fails, whatever it leaves in the
    /// field is what gets written back.
    /// </summary>
    protected override void LoadConfiguration()
    {
        // Load settings
        ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationSQLRaceIPAddress, out sqlRaceIpAddress);
        SqlRaceIpAddress = sqlRaceIpAddress;
        ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationSQLRaceMetricsPort, out sqlRaceMetricsPort);
        SqlRaceMetricsPort = sqlRaceMetricsPort;
        ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationSQLRaceMetricsEnabled, out isSqlRaceMetrics);
        // Runs validation before any database has been loaded. With the flag true and no database
        // yet, an error status is sent until a refresh selects a matching connection.
        IsSqlRaceMetrics = isSqlRaceMetrics;

        ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationIPAddress, out ipAddress);
        IpAddress = ipAddress;
        ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationPort, out port);
        Port = port;
        ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationLoggerMetricsEnabled, out isLoggerMetrics);
        IsLoggerMetrics = isLoggerMetrics;
        ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationCsvMetricsEnabled, out isCsvMetrics);
        IsCsvMetrics = isCsvMetrics;
        ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationCsvMetricsOverwriteTargetEnabled, out isCsvMetricsOverwriteTarget);
        IsCsvMetricsOverwriteTarget = isCsvMetricsOverwriteTarget;
        ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationCsvMetricsOutputFilename, out csvMetricsOutputFilename);
        CsvMetricsOutputFilename = csvMetricsOutputFilename;
        ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationAppInsightsMetricsEnabled, out isAppInsightsEnabled);
        // Reads true when nothing is stored, because InitialiseDefaults registers true for this
        // setting.
        IsAppInsightsEnabled = isAppInsightsEnabled;

        ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationEnabled, out isEnabled);
        IsEnabled = isEnabled;
        ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationSystemMetricsEnabled, out isSystemMetricsEnabled);
        IsSystemMetricsEnabled = isSystemMetricsEnabled;
        ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationMetricsTimerInterval, out metricsTimerInterval);
        MetricsTimerInterval = metricsTimerInterval;

        schedulerProvider.TaskPool.Schedule(() =>
        {
            // Have to manually trigger the load of the connections config because we are loading
            // the connections config after the connections are initially refreshed by the service
            this.connectionConfigurationService.Load();
        });
    }

    protected override void OnDisposeManagedResources()
    {
        // Detaching stops the connection service from holding this view model or calling into it
        // after disposal.
        connectionConfigurationService.ConnectionsRefreshed -= HandleConnectionsRefreshed;

        base.OnDisposeManagedResources();
    }

    /// <summary>
    /// The saved friendly name is read on the thread that raised the event, before the dispatcher
    /// hop.
    /// </summary>
    private void HandleConnectionsRefreshed(object? sender, EventArgs e)
    {
        // Load to get configs data for SqlRaceMetricsDatabase

        ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationMetrics, PlatformResources.ConfigurationSQLRaceMetricsDatabase, out string? sqlRaceMetricsDatabaseFriendlyName);

        // Replacing the list and the selection runs the setters, which notify bindings and
        // validate, so it is marshalled onto the dispatcher.
        schedulerProvider.Dispatcher.Schedule(() =>
        {
            SqlRaceMetricsDatabases = connectionConfigurationService.DatabaseConnections;
            // Matches by exact, case-sensitive friendly name. If no connection matches, the
            // selection becomes null: nothing is written and validation fails while SQL Race
            // metrics are enabled.
            SqlRaceMetricsDatabase = SqlRaceMetricsDatabases.FirstOrDefault(x => x.FriendlyName == sqlRaceMetricsDatabaseFriendlyName);
        });
    }

    private void ValidateSqlRaceMatricsDatabase()
    {
        // This is the only invalid state. Disabled SQL Race metrics, or any selected database,
        // counts as valid.
        if (IsSqlRaceMetrics  && SqlRaceMetricsDatabase == null)
        {
            signalBus.SendStatusMessage(PresentationResources.SqlRaceMetricsDbNotConfigured, Api.Status.StatusMessageState.Error);
            IsValidChanged?.Invoke(this, new Api.ValueChangedEventArgs<bool>(false));
        }
        else
        {
            IsValidChanged?.Invoke(this, new Api.ValueChangedEventArgs<bool>(true));
            signalBus.SendStatusMessageReady();
        }
    }

    /// <summary>
    /// Three overloads, for int, string and bool, all write into the Diagnostics/Metrics section,
    /// so each setter only names its own key.
    /// </summary>
    private void WriteValue(string settingName, int value)
    {
        ConfigurationService.WriteValue(PlatformResources.ConfigurationDiagnostics,
            PlatformResources.ConfigurationMetrics,
            settingName,
            value,
            false);
    }

    private void WriteValue(string settingName, string value)
    {
        ConfigurationService.WriteValue(PlatformResources.ConfigurationDiagnostics,
            PlatformResources.ConfigurationMetrics,
            settingName,
            value,
            false);
    }

    private void WriteValue(string settingName, bool value)
    {
        ConfigurationService.WriteValue(PlatformResources.ConfigurationDiagnostics,
            PlatformResources.ConfigurationMetrics,
            settingName,
            value,
            false);
    }
}
