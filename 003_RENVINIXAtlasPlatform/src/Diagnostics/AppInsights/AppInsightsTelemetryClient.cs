/*
 * Single process-wide gateway to Application Insights. The constructor refuses a second instance
 * and reads the metrics-enabled flag from configuration. Only when the flag is set does it build a
 * telemetry client adapter with session, version, operating system and user context, wire Live
 * Metrics (QuickPulse) and performance counter collection into its configuration, and register a
 * shutdown handler that sends a final event and flushes. Event and exception tracking and flushing
 * are skipped when the flag is off. Metrics created here are AppInsightsMetric instances that all
 * send through the same adapter.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Platform.Properties;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector.QuickPulse;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;

namespace RENVINIX.Atlas.Platform.Diagnostics.AppInsights;

internal class AppInsightsTelemetryClient : DisposableBase, ITelemetryClient
{
	private const string TelemetryKey = "<app-insights-instrumentation-key>";

	/// <summary>
	/// Set by the constructor and cleared on disposal; GetInstance hands it out, and while it is
	/// non-null any further construction throws.
	/// </summary>
	private static AppInsightsTelemetryClient instance = null;

	/// <summary>
	/// Together with quickPulse, keeps the modules created in GetAppInsightsClient referenced from
	/// a static field after that method returns.
	/// </summary>
	private static PerformanceCollectorModule performanceCollector;

	private static QuickPulseTelemetryModule quickPulse;

	private readonly bool areAppInsightsEnabled;

	private readonly ILogger logger;

	private readonly IUniqueUserIdProvider uniqueUserIdProvider;

	private readonly ITelemetryClientAdapterFactory telemetryClientAdapterFactory;

	private readonly ITelemetryClientAdapter telemetryClient;

	private readonly IAssemblyInfoProvider assemblyInfoProvider;

	private readonly ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider;

	private readonly IMetricTelemetryFactory metricTelemetryFactory;

	public AppInsightsTelemetryClient(IConfigurationService configurationService, ILogger logger, IShutdownProcessRegistry shutdownProcessRegistry, IUniqueUserIdProvider uniqueUserIdProvider, ITelemetryClientAdapterFactory telemetryClientAdapterFactory, IAssemblyInfoProvider assemblyInfoProvider, ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider, IMetricTelemetryFactory metricTelemetryFactory)
	{
		if (instance != null)
		{
			throw new InvalidOperationException("An instance of the AppInsightsTelemetryClient has already been created");
		}
		instance = this;
		this.logger = logger;
		this.uniqueUserIdProvider = uniqueUserIdProvider;
		this.telemetryClientAdapterFactory = telemetryClientAdapterFactory;
		this.assemblyInfoProvider = assemblyInfoProvider;
		this.systemEnvironmentInfoProvider = systemEnvironmentInfoProvider;
		this.metricTelemetryFactory = metricTelemetryFactory;
		// The flag decides whether a client is built at all; when it is off, telemetryClient stays
		// null and the guarded members below do nothing.
		configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryDiagnostics, PlatformResources.SettingsSubCategoryMetrics, PlatformResources.ConfigurationAppInsightsMetricsEnabled, out areAppInsightsEnabled);
		if (areAppInsightsEnabled)
		{
			telemetryClient = GetAppInsightsClient();
			this.logger.Information("Application Insights enabled session id " + telemetryClient.GetSessionId());
			// A fresh Guid serves as the registration key for the shutdown callback.
			shutdownProcessRegistry.Register(Guid.NewGuid(), HandleApplicationShutdown);
		}
		else
		{
			this.logger.Information("Application Insights disabled");
		}
	}

	public bool IsEnabled => areAppInsightsEnabled;

	public ITelemetryMetric CreateMetric(string metricIdentifier)
	{
		return new AppInsightsMetric(metricIdentifier, telemetryClient, logger, metricTelemetryFactory);
	}

	public void Flush()
	{
		telemetryClient?.Flush();
	}

	public void SetClientCredentials(string licence)
	{
		telemetryClient.SetCloudRoleInstance(licence);
	}

	public void TrackEvent(EventTelemetry eventTelemetry)
	{
		if (areAppInsightsEnabled)
		{
			telemetryClient.TrackEvent(eventTelemetry);
		}
	}

	public void TrackUnhandledException(Exception ex, string category)
	{
		if (!areAppInsightsEnabled)
		{
			return;
		}
		// Sends a marker event first, then the exception tagged with Unhandled = "True" and, if
		// one is given, its category, then flushes the buffered items right away.
		telemetryClient.TrackEvent(new EventTelemetry("Unhandled Exception"));
		Dictionary<string, string> dictionary = new Dictionary<string, string> { 
		{
			"Unhandled",
			true.ToString()
		} };
		if (!string.IsNullOrEmpty(category))
		{
			dictionary.Add("Category", category);
		}
		telemetryClient.TrackException(ex, dictionary);
		telemetryClient.Flush();
	}

	public static AppInsightsTelemetryClient GetInstance()
	{
		return instance;
	}

	public void TrackException(Exception ex)
	{
		// The null-conditional calls make this a no-op when Application Insights is disabled.
		telemetryClient?.TrackException(new ExceptionTelemetry(ex));
		telemetryClient?.Flush();
	}

	protected override void OnDisposeManagedResources()
	{
		instance.Dispose();
		instance = null;
	}

	private ITelemetryClientAdapter GetAppInsightsClient()
	{
		// ServerTelemetryChannel buffers items before sending them; the Flush calls elsewhere in
		// this class push out whatever is buffered.
		TelemetryConfiguration telemetryConfiguration = new TelemetryConfiguration
		{
			InstrumentationKey = TelemetryKey,
			TelemetryChannel = new ServerTelemetryChannel()
		};
		ITelemetryClientAdapter telemetryClientAdapter = telemetryClientAdapterFactory.Create(telemetryConfiguration);
		string version = assemblyInfoProvider.GetVersion();
		string oSVersion = systemEnvironmentInfoProvider.OSVersion;
		telemetryClientAdapter.SetSessionId();
		telemetryClientAdapter.SetApplicationVersion(version);
		telemetryClientAdapter.SetDeviceOperatingSystem(oSVersion);
		telemetryClientAdapter.SetUserId(uniqueUserIdProvider.Get());
		QuickPulseTelemetryProcessor quickPulseTelemetryProcessor = null;
		// The processor is created inside the Use callback, which runs during Build, so Build must
		// come before RegisterTelemetryProcessor below, or that call would receive null.
		telemetryConfiguration.TelemetryProcessorChainBuilder.Use((ITelemetryProcessor next) => quickPulseTelemetryProcessor = new QuickPulseTelemetryProcessor(next)).Build();
		quickPulse = new QuickPulseTelemetryModule();
		quickPulse.Initialize(telemetryConfiguration);
		quickPulse.RegisterTelemetryProcessor(quickPulseTelemetryProcessor);
		performanceCollector = new PerformanceCollectorModule();
		performanceCollector.Initialize(telemetryConfiguration);
		// Registers the performance collector in the SDK's process-wide module list.
		TelemetryModules.Instance.Modules.Add(performanceCollector);
		return telemetryClientAdapter;
	}

	private void HandleApplicationShutdown()
	{
		// Only does work when a client was built, that is, when the flag was on.
		if (telemetryClient != null)
		{
			TrackEvent(new EventTelemetry("Atlas Shutdown"));
			telemetryClient.Flush();
		}
	}
}
