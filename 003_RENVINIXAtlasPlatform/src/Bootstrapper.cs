/*
 * Builds and starts the application's Autofac container in a fixed order: Run first points NLog's
 * default-directory variables at a folder read from user configuration, then builds the container,
 * then optionally initializes services. ConfigureContainer registers platform services, then
 * plugin assemblies found beside the entry assembly, then subclass and event-handler
 * registrations, and then builds the container. Plugin discovery loads matching assemblies in
 * parallel into a MEF catalog. The Autofac modules exported by that catalog, and the catalog
 * itself, are added to the same builder. Initialize resolves timers, metrics and a few singletons,
 * sets the static AtlasMetrics instance, constructs each registered monitor type and starts the
 * controller inside a startup metric timer. The built container is kept in Container, which the
 * protected virtual hooks share, and disposing it runs the registered shutdown actions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Autofac.Extras.AggregateService;
using Autofac.Integration.Mef;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.BestFit;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Factories;
using RENVINIX.Atlas.Api.Data.Functions;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.ObjectPool;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Timers;
using RENVINIX.Atlas.Api.Work;
using RENVINIX.Atlas.Automation.Api;
using RENVINIX.Atlas.Platform.Aliasing;
using RENVINIX.Atlas.Platform.AxisMapping;
using RENVINIX.Atlas.Platform.Configuration;
using RENVINIX.Atlas.Platform.Configuration.Adapters;
using RENVINIX.Atlas.Platform.Controllers;
using RENVINIX.Atlas.Platform.Data;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Data.AxisMapping;
using RENVINIX.Atlas.Platform.Data.BestFit;
using RENVINIX.Atlas.Platform.Data.Cache;
using RENVINIX.Atlas.Platform.Data.Client;
using RENVINIX.Atlas.Platform.Data.DataSource;
using RENVINIX.Atlas.Platform.Data.Errors;
using RENVINIX.Atlas.Platform.Data.Events;
using RENVINIX.Atlas.Platform.Data.Functions;
using RENVINIX.Atlas.Platform.Data.Panning;
using RENVINIX.Atlas.Platform.Data.Parameters;
using RENVINIX.Atlas.Platform.Data.Request;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Platform.Data.Workflows;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.AppInsights;
using RENVINIX.Atlas.Platform.Diagnostics.RecordProviders;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.FileSystem;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Interfaces.AxisMapping;
using RENVINIX.Atlas.Platform.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Cache;
using RENVINIX.Atlas.Platform.Interfaces.Data.DataSource;
using RENVINIX.Atlas.Platform.Interfaces.Data.Errors;
using RENVINIX.Atlas.Platform.Interfaces.Data.Panning;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.FileSystem;
using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Interfaces.ObjectPool;
using RENVINIX.Atlas.Platform.Modules;
using RENVINIX.Atlas.Platform.ObjectPool;
using RENVINIX.Atlas.Platform.Plugins;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Recorders;
using RENVINIX.Atlas.Platform.Recorders.Extensions;
using RENVINIX.Atlas.Platform.RTA;
using RENVINIX.Atlas.Platform.Search;
using RENVINIX.Atlas.Platform.Services;
using RENVINIX.Atlas.Platform.Signals;
using RENVINIX.Atlas.Platform.Timers;
using RENVINIX.Atlas.Platform.Work;
using NLog;

namespace RENVINIX.Atlas.Platform;

/// <summary>
/// Suppressed as Bootstrapper is not a class which can be tested
/// </summary>
[ExcludeFromCodeCoverage]
public class Bootstrapper
{
	/// <summary>
	/// Name of the configuration section that InitializeLogging reads from the merged application
	/// and roaming user configuration. If the section is absent, the log folder is left unchanged.
	/// </summary>
	private const string UserConfigurationSection = "applicationConfiguration";
	/// <summary>
	/// File pattern passed to GetFileSystemInfos when scanning the entry assembly's directory for
	/// plugins. Only the top level of that directory is searched, and any name with "plugin"
	/// anywhere before ".dll" matches.
	/// </summary>
	private const string PluginSearchPath = "*plugin*.dll";

	/// <summary>
	/// Serializes InitializeLogging on this instance, so two Run calls on the same Bootstrapper
	/// cannot rewrite the NLog variables at the same time. It does not coordinate across separate
	/// Bootstrapper instances.
	/// </summary>
	private readonly object fileAccessLock = new();

	#region Fields

	/// <summary>
	/// Static NLog logger shared by every registration and plugin-loading step. It is used before
	/// the container exists, so it cannot come from the container.
	/// </summary>
	private static readonly NLog.Logger RegisterLogger = LogManager.GetCurrentClassLogger();

	/// <summary>
	/// File names to drop from the plugin scan. The match is a substring test on the file name, so
	/// an entry excludes any matching file whose name contains it, not only an exact match.
	/// </summary>
	private static readonly List<string> NamesToBeExcluded = new()
	{
		"pwrshplugin.dll"
	};

	/// <summary>
	/// Holds the metric timer resolved and initialized in Initialize. It stays null when Run is
	/// called with initialize set to false.
	/// </summary>
	private IMetricPerSecondTimer metricPerSecondTimer;

	#endregion

	#region Constructors

	public Bootstrapper()
	{
	}

	#endregion

	#region Events

	/// <summary>
	/// Raised with the live ContainerBuilder as the last step before Build, after platform, plugin
	/// and subclass registrations. A handler can therefore add registrations, or register a
	/// different implementation for an existing service, and Autofac will use the later one as the
	/// default.
	/// </summary>
	public event EventHandler<ContainerBuilder> ContainerConfigured;

	#endregion

	#region Properties

	/// <summary>
	/// Null until ConfigureContainer builds it. Subclasses and the Initialize steps resolve
	/// everything from this one container.
	/// </summary>
	protected IContainer Container { get; set; }

	/// <summary>
	/// Filled by MEF when RegisterPlugins calls ComposeParts on this instance, with every IModule
	/// export found in the plugin catalog. It is never assigned if RegisterPlugins returns early,
	/// and it is enumerated only after composition.
	/// </summary>
	[ImportMany(typeof(IModule))]
	private IEnumerable<IModule> PluginsAutofacModules { get; set; }

	#endregion

	#region Methods

	/// <summary>
	/// Logging is redirected first, so the plugin and registration messages written while the
	/// container is built go to the configured folder. With initialize set to false, the container
	/// is built and the completion hook runs, but no service is resolved or started.
	/// </summary>
	public void Run(bool initialize = true)
	{
		InitializeLogging();

		ConfigureContainer();

		OnConfigurationComplete();

		if (initialize)
		{
			Initialize();
		}
	}

	/// <summary>
	/// Hook for subclasses, called after Container is built and before Initialize. Container is
	/// usable here, but nothing has been started yet.
	/// </summary>
	protected virtual void OnConfigurationComplete()
	{
	}

	/// <summary>
	/// Builds a brand new container and assigns it to Container, replacing the one built by Run.
	/// Logging setup and Initialize are not repeated.
	/// </summary>
	protected virtual void OnConfigureContainer()
	{
		ConfigureContainer();
	}

	/// <summary>
	/// Called after plugin and module registrations, so its registrations can supersede both.
	/// </summary>
	protected virtual void OnRegisterKeyHandlingCommands(ContainerBuilder containerBuilder)
	{
	}

	/// <summary>
	/// Runs after plugins are registered, so registrations made here come after any plugin module
	/// registrations for the same service.
	/// </summary>
	protected virtual void OnRegisterModules(ContainerBuilder containerBuilder)
	{
	}

	/// <summary>
	/// Invoked as the final step of RegisterSingletons, inside its try block. An exception thrown
	/// here is logged as a singleton registration failure and is not rethrown.
	/// </summary>
	protected virtual void OnRegisterSingletons(ContainerBuilder containerBuilder)
	{
	}

	/// <summary>
	/// Invoked as the final step of RegisterTransientTypes. Like the singleton hook, an exception
	/// here is logged by the wrapper and swallowed.
	/// </summary>
	protected virtual void OnRegisterTransientTypes(ContainerBuilder containerBuilder)
	{
	}

	/// <summary>
	/// Calls Run with its default argument, so logging setup, container build and initialization
	/// all happen again.
	/// </summary>
	protected virtual void OnRun()
	{
		Run();
	}

	/// <summary>
	/// The order matters for services registered more than once: Autofac resolves a single service
	/// to the last registration. Platform defaults are registered first, then plugins, then
	/// subclass hooks, then ContainerConfigured handlers, so each later stage can replace the one
	/// before it. Each wrapper swallows its own exception, so Build still runs with whatever was
	/// registered before a failure.
	/// </summary>
	private void ConfigureContainer()
	{
		var containerBuilder = new ContainerBuilder();

		// The NLog module is registered before any platform type, so components that depend on
		// logging can be satisfied.
		containerBuilder.RegisterModule(new AutoFacNLogModule());

		RegisterSingletonsWrapper(containerBuilder);
		RegisterTransientTypesWrapper(containerBuilder);
		// Plugins come after the platform registrations, so a plugin module that registers an
		// existing platform service becomes the default for single resolves.
		RegisterPluginsWrapper(containerBuilder);
		OnRegisterModules(containerBuilder);
		OnRegisterKeyHandlingCommands(containerBuilder);
		OnContainerConfigured(containerBuilder);

		// If RegisterSingletons failed before ShutdownProcessRegistry was registered, the Resolve
		// just after Build throws. That exception leaves ConfigureContainer uncaught.
		Container = containerBuilder.Build();
		// The program's shutdown actions run once, as its container is disposed and before any of
		// its services is (nothing resolves from a container being disposed).
		var shutdownProcessRegistry = Container.Resolve<IShutdownProcessRegistryInternal>();
		Container.CurrentScopeEnding += (_, _) => shutdownProcessRegistry.Shutdown();
	}

	/// <summary>
	/// Turns the plugin files in one directory into a MEF AggregateCatalog. Files are filtered by
	/// name, then each remaining assembly is loaded on the thread pool, and assemblies that fail to
	/// load are logged and left out. The returned catalog holds only the assemblies that loaded.
	/// </summary>
	private static AggregateCatalog CreateCompatiblePluginsCatalog(string path)
	{
		var pluginsDirectory = new DirectoryInfo(path);

		// GetFileSystemInfos returns entries in directory order. The positions collected below
		// refer to this array.
		var pluginAssemblies = pluginsDirectory.GetFileSystemInfos(PluginSearchPath);

		//Removing items from an array requires copying the whole array.
		//Removing items from a ComponentModel.Composition.Hosting.AggregateCatalog requires copying everything in the catalog then finding and removing the required catalog.
		//Removing from the FileSystemInfo array is therefore going to be better performance.
		var indexes = new List<int>();

		// Position of the current file in pluginAssemblies. It advances once per file, whether or
		// not the file is excluded.
		var index = 0;

		foreach (var assembly in pluginAssemblies)
		{
			// The query is lazy and is only evaluated by the loop below. It yields one item for
			// each excluded name contained in the file name.
			var assembliesToBeRemoved = NamesToBeExcluded.Where(name => assembly.Name.Contains(name)).Select(name => new { AssemblyToRemove = assembly });

			// The break stops after the first match, so a file that contains two excluded names
			// still adds its index only once. For example, if only the third file matches, indexes
			// ends as [2]. Because files are visited in order, indexes is ascending.
			foreach (var _ in assembliesToBeRemoved)
			{
				indexes.Add(index);
				break;
			}

			index++;
		}

		// The collected positions go to the RemoveAtIndexes extension, and the result is what gets
		// loaded below.
		var distinctPluginAssemblies = pluginAssemblies.RemoveAtIndexes(indexes);

		var aggregateCatalog = new AggregateCatalog();

		// The parallel loop bodies add from several threads at once, so a ConcurrentBag is used.
		// As a result, the order of catalogs in the aggregate need not match file order.
		var assembliesToLoad = new ConcurrentBag<AssemblyCatalog>();

		Parallel.ForEach(
			distinctPluginAssemblies,
			pluginAssembly =>
			{
				try
				{
					// Assembly.LoadFrom loads the file into the process even when reading its
					// parts fails later. Only the catalog is discarded on failure.
					var assemblyCatalog = new AssemblyCatalog(Assembly.LoadFrom(pluginAssembly.FullName));
					//Load all parts from plugin
					assemblyCatalog.Parts.ToArray();
					// Reached only after the parts were read without exception, so only assemblies
					// that loaded cleanly enter the bag.
					assembliesToLoad.Add(assemblyCatalog);
				}
				catch (Exception ex)
				{
					// Failed to register an assembly. Cause may be because it references other dependencies.  Not all dependencies may be available yet
					switch (ex)
					{
						// ReflectionTypeLoadException carries one loader exception per type that
						// could not load. Each of these is logged separately against the plugin
						// path, rather than logging the outer exception.
						case ReflectionTypeLoadException reflectionTypeLoadException:
						{
							foreach (var loaderException in reflectionTypeLoadException.LoaderExceptions)
							{
								RegisterLogger.Error(
									"Type load exception when loading plugin {0}: {1} ",
									pluginAssembly.FullName,
									loaderException);
							}

							break;
						}
						default:
							RegisterLogger.Error("Exception when loading plugin {0}: {1} ", pluginAssembly.FullName, ex);
							break;
					}
				}
			});

		// Catalogs are moved into the aggregate on the calling thread, after Parallel.ForEach has
		// returned, so the aggregate itself is never touched by the parallel loop.
		foreach (var assemblyCatalog in assembliesToLoad)
		{
			aggregateCatalog.Catalogs.Add(assemblyCatalog);
		}

		// The count logged is of assemblies that loaded successfully. Excluded files and failures
		// are not counted.
		RegisterLogger.Info("Created catalog with '{0}' plugins", aggregateCatalog.Catalogs.Count);

		return aggregateCatalog;
	}

	/// <summary>
	/// Starts the built container's services in sequence. Any exception is logged through NLog and
	/// rethrown with its original stack, so Run fails to its caller instead of continuing
	/// half-started.
	/// </summary>
	private void Initialize()
	{
		try
		{
			// The metric timer is initialized first, and performance metrics start before any
			// other platform service is resolved.
			metricPerSecondTimer = Container.Resolve<IMetricPerSecondTimer>();
			metricPerSecondTimer.Initialize();
			Container.Resolve<ISystemPerformanceMetrics>().Start();

			// Resolve platform wide singletons before initializing more specific code
			ResolvePlatformWideSingletons();

			// This initialization runs after the platform-wide singletons have been constructed.
			Container.Resolve<IDatabaseConnectionConfigurationService>().Initialize();

			// The static instance must be set here because the using statement below reads
			// AtlasMetrics.Instance. Code elsewhere that uses the static instance gets the
			// container's implementation from this point on.
			AtlasMetrics.Instance = Container.Resolve<IAtlasMetrics>();

			// It appears that the first metric that gets executed when creating a metric timer takes longer than subsequent ones
			using (AtlasMetrics.Instance.GetMetricTimer(MetricDefinitions.ApplicationStartup))
			{
				// Each registered MonitorInstanceRegistration names a Type. Resolving it
				// constructs that instance, and the return value is discarded, so construction is
				// the only effect. This happens inside the startup timer, so the time taken counts
				// toward the ApplicationStartup metric.
				foreach (var module in Container.Resolve<IEnumerable<MonitorInstanceRegistration>>())
				{
					Container.Resolve(module.Type);
				}

				// The controller is started last, after every monitor instance exists, and still
				// inside the startup timer.
				Container.Resolve<IController>().Start();
			}
		}
		catch (Exception ex)
		{
			RegisterLogger.Error(ex);
			throw;
		}
	}

	/// <summary>
	/// Reads a log-folder setting from configuration and, if one is found, writes it into every
	/// NLog configuration variable whose name starts with "defaultDirectory". Any failure is
	/// reported only through Trace with the exception message, so logging keeps its existing
	/// folders and Run continues.
	/// </summary>
	private void InitializeLogging()
    {
        try
        {
			lock (fileAccessLock)
			{
				// The roaming user configuration file sits under the current user's
				// ApplicationData folder. Its settings are merged over the application
				// configuration below.
				var roamingConfigPath = Path.Combine(
					Environment.GetFolderPath(
						Environment.SpecialFolder.ApplicationData),
					@"Contoso Instruments\ATLAS 10\Configuration\roaming.user.config");

				// The application configuration is read from the base directory, named after the
				// domain's friendly name. For a friendly name of "Host", the file is
				// "Host.dll.config".
				var appConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
					AppDomain.CurrentDomain.FriendlyName + ".dll.config");

				// PerUserRoaming opens the application file with the roaming user file layered on
				// top. Sections read from the result reflect both files.
				var configuration = ConfigurationManager
					.OpenMappedExeConfiguration(new ExeConfigurationFileMap
						{ExeConfigFilename = appConfigPath, RoamingUserConfigFilename = roamingConfigPath},
						ConfigurationUserLevel.PerUserRoaming);

				//File may not exist, in essence it needs to exist only when settings are specified
				var applicationConfigurationSection = (ApplicationConfigurationSection)configuration.GetSection(UserConfigurationSection);

				// A missing section gives an empty list, so every lookup below returns null and
				// nothing is changed.
				var categories =
						applicationConfigurationSection?.Categories.OfType<CategoryElement>()
						.Select(category =>
								new CategoryModel(category))
						.Cast<ICategory>().ToList()
					?? new List<ICategory>();

				// Names are compared with ordinal, case-sensitive equality against the resource
				// strings. The first match at each level is used.
				var category = categories.FirstOrDefault(x => x.Name == PlatformResources.SettingsCategoryDiagnostics);

				var subCategory =
					category?.SubCategories.FirstOrDefault(x => x.Name == PlatformResources.SettingsSubCategoryLogging);
				var setting = subCategory?.Settings.FirstOrDefault(x => x.Name == PlatformResources.ConfigurationLogFolderPath);

				if (setting != null)
				{
					// Only variables already present in the NLog configuration are changed; none
					// are added. The prefix test is ordinal, so for example
					// "defaultDirectoryArchive" matches but "DefaultDirectory" does not.
					foreach (var configurationVariable in LogManager.Configuration.Variables.Where((configurationVariable =>
							configurationVariable.Key.StartsWith("defaultDirectory", StringComparison.Ordinal))))
					{
						LogManager.Configuration.Variables[configurationVariable.Key] = setting.Value;
					}

					// Existing loggers only see the new variable values after this
					// reconfiguration.
					LogManager.ReconfigExistingLoggers();
				}
			}
		}
        catch (Exception e)
        {
            Trace.WriteLine(e.Message);
        }
    }

	/// <summary>
	/// The builder is handed to handlers before Build, so registrations made in a handler take part
	/// in the container being built.
	/// </summary>
	private void OnContainerConfigured(ContainerBuilder containerBuilder)
	{
		ContainerConfigured?.Invoke(this, containerBuilder);
	}

	/// <summary>
	/// Configuration services, each registered as a single instance behind its interface.
	/// </summary>
	private static void RegisterConfigurationSingletons(ContainerBuilder containerBuilder)
	{
		containerBuilder.RegisterSingleInstance<ConfigurationService, IConfigurationService>();
		containerBuilder.RegisterSingleInstance<ConfigurationCleanupService, IConfigurationCleanupService>();
		containerBuilder.RegisterSingleInstance<RoamingAppDataConfigurationRepository, IConfigurationRepository>();
		containerBuilder.RegisterSingleInstance<DatabaseConnectionConfigurationService, IDatabaseConnectionConfigurationService>();
		containerBuilder.RegisterSingleInstance<SqlRaceConfigurationService, ISqlRaceConfigurationService>();
		containerBuilder.RegisterSingleInstance<PreviewFeaturesConfigurationService, IPreviewFeaturesConfigurationService>();
		containerBuilder.RegisterSingleInstance<RootPathServiceAdapter, IRootPathServiceAdapter>();
		containerBuilder.RegisterSingleInstance<RootPathService, IRootPathService>();
		containerBuilder.RegisterSingleInstance<DistanceModeSettingServiceAdapter, IDistanceModeSettingServiceAdapter>();
		containerBuilder.RegisterSingleInstance<DistanceModeConfigurationService, IDistanceModeConfigurationService>();
		containerBuilder.RegisterSingleInstance<RegistryAdapter, IRegistryAdapter>();
		containerBuilder.RegisterSingleInstance<LegacyConfigurationService, ILegacyConfigurationService>();
	}

	/// <summary>
	/// Registers the request pipeline factories and the single, composite, batch and statistics
	/// data workflows as single instances.
	/// </summary>
	private static void RegisterDataRequestDependencies(ContainerBuilder containerBuilder)
	{
		containerBuilder.RegisterSingleInstance<SampleDataWorkflow, ISampleDataWorkflow>();
		containerBuilder.RegisterSingleInstance<RequestsPipelineFactory, IRequestsPipelineFactory>();
		containerBuilder.RegisterSingleInstance<RequestsFactory, IRequestsFactory>();
		containerBuilder.RegisterSingleInstance<DataStatisticsWorkflow, IDataStatisticsWorkflow>();
		containerBuilder.RegisterSingleInstance<BatchDataStatisticsWorkflow, IBatchDataStatisticsWorkflow>();
		containerBuilder.RegisterSingleInstance<BatchEosStatisticsWorkflow, IBatchEosStatisticsWorkflow>();
		containerBuilder.RegisterSingleInstance<CompositeBatchSampleDataWorkflow, ICompositeBatchSampleDataWorkflow>();
		containerBuilder.RegisterSingleInstance<CompositeBatchDataWorkflow, ICompositeBatchDataWorkflow>();
		containerBuilder.RegisterSingleInstance<CompositeDataWorkflow, ICompositeDataWorkflow>();
		containerBuilder.RegisterSingleInstance<CompositeSampleDataWorkflow, ICompositeSampleDataWorkflow>();
	}

	/// <summary>
	/// Registers the data source, connection, workflow and service-authorization components.
	/// </summary>
	private static void RegisterDataSingletons(ContainerBuilder containerBuilder)
	{

		containerBuilder.RegisterSingleInstance<SessionFileProcessor, IFileProcessor>();
		containerBuilder.RegisterSingleInstance<SqliteFileProcessor, IFileProcessor>();
		containerBuilder.RegisterSingleInstance<SqliteFileProcessor, ISqliteFileProcessor>();
		containerBuilder.RegisterSingleInstance<DataSourceFactory, IDataSourceFactory>();
		containerBuilder.RegisterSingleInstance<DataConnectionController, IDataConnectionController>();
		containerBuilder.RegisterSingleInstance<ServiceConnectionController, IServiceConnectionController>();
		containerBuilder.RegisterSingleInstance<DataRangeFactory, IDataRangeFactory>();
		containerBuilder.RegisterSingleInstance<DataRangeCompatibility, IDataRangeCompatibility>();
		containerBuilder.RegisterSingleInstance<DataRequestPipelineFactory, IDataRequestPipelineFactory>();
		containerBuilder.RegisterSingleInstance<DataWorkflowService, IDataWorkflowService>();
		containerBuilder.RegisterSingleInstance<DataWorkflowFactory, IDataWorkflowFactory>();
		containerBuilder.RegisterSingleInstance<DataflowBlockFactory, IDataflowBlockFactory>();
		containerBuilder.RegisterSingleInstance<DataRepository, IDataRepository>();
		containerBuilder.RegisterSingleInstance<DataWorkflow, IDataWorkflow>();
		containerBuilder.RegisterSingleInstance<ParameterSetProviderFactory, IParameterSetProviderFactory>();
		// One ServiceConnectionsSettingsProvider registration is exposed under two interfaces and
		// marked SingleInstance, so both services resolve to the same object.
		containerBuilder.RegisterType<ServiceConnectionsSettingsProvider>()
			.As<IServiceConnectionsSettingsProvider>()
			.As<IStartable>()
			.SingleInstance();
		containerBuilder.RegisterSingleInstance<ServiceProbe, IServiceProbe>();
		containerBuilder.RegisterSingleInstance<OAuthClientProvider, IOAuthClientProvider>();
		containerBuilder.RegisterSingleInstance<OAuthServiceAuthorizationService, IServiceAuthorization>();
		containerBuilder.RegisterSingleInstance<ServiceConfigSerialization, IDataSourceConfigSerialization<ServiceConfig>>();
	}

	/// <summary>
	/// Scans the assembly containing SystemInitialiser for every type whose interfaces include
	/// IInitialise, including interfaces it inherits. Each such type is registered as IInitialise,
	/// so a collection resolve of IInitialise returns one instance per type.
	/// </summary>
	private static void RegisterInitialisers(ContainerBuilder containerBuilder)
	{
		containerBuilder.RegisterTypes(typeof(SystemInitialiser)
				.Assembly.GetTypes()
				.Where(t => t.GetInterfaces()
					.Contains(typeof(IInitialise)))
				.ToArray())
			.As<IInitialise>();
	}

	/// <summary>
	/// Scans the assembly containing OcsMetricRecordProvider for every IMetricRecordProvider
	/// implementation. PropertiesAutowired tells Autofac to also fill resolvable public settable
	/// properties on each instance, not just constructor parameters.
	/// </summary>
	private static void RegisterMetricsProviders(ContainerBuilder containerBuilder)
	{
		containerBuilder.RegisterTypes(typeof(OcsMetricRecordProvider)
				.Assembly.GetTypes()
				.Where(t => t.GetInterfaces()
					.Contains(typeof(IMetricRecordProvider)))
				.ToArray())
			.As<IMetricRecordProvider>()
			.PropertiesAutowired();
	}

	/// <summary>
	/// Registers the parameter factories, filter, repository and caches as single instances.
	/// </summary>
	private static void RegisterParameterSingletons(ContainerBuilder containerBuilder)
	{
		containerBuilder.RegisterSingleInstance<ParameterAdapterFactory, IParameterAdapterFactory>();
		containerBuilder.RegisterSingleInstance<ParameterFilterService, IParameterFilterService>();
		containerBuilder.RegisterSingleInstance<ParameterGroupCacheFactory, IParameterGroupCacheFactory>();
		containerBuilder.RegisterSingleInstance<ParameterControllerFactory, IParameterControllerFactory>();
		containerBuilder.RegisterSingleInstance<ParameterDataRepository, IParameterDataRepository>();
		containerBuilder.RegisterSingleInstance<ParameterSetProviderCacheService, IParameterSetProviderCacheService>();
		containerBuilder.RegisterSingleInstance<ParameterSetControllerFactory, IParameterSetControllerFactory>();
		containerBuilder.RegisterSingleInstance<ParameterSetControllerLinkCollectionFactory, IParameterSetControllerLinkCollectionFactory>();
	}

	/// <summary>
	/// Registers plugins from the directory of the entry assembly. Without an entry assembly or a
	/// directory path, it returns and no plugin is registered. Otherwise the same filtered catalog
	/// is used twice: once by MEF to find IModule exports, and once by Autofac's MEF integration to
	/// expose the catalog's parts as Autofac components.
	/// </summary>
	private void RegisterPlugins(ContainerBuilder containerBuilder)
	{
		var assembly = Assembly.GetEntryAssembly();

		if (assembly == null)
		{
			return;
		}

		var pluginsPath = Path.GetDirectoryName(assembly.Location);

		if (string.IsNullOrEmpty(pluginsPath))
		{
			return;
		}

		RegisterLogger.Info("Registering plugins from: {0} using search pattern: {1}", pluginsPath, PluginSearchPath);

		var filteredPluginModules = CreateCompatiblePluginsCatalog(pluginsPath);

		var container = new CompositionContainer(filteredPluginModules);

		// Composition fills PluginsAutofacModules from the catalog's IModule exports. It must
		// happen before the loop below reads that property.
		container.ComposeParts(this);

		// The catalog's MEF exports become resolvable from the Autofac container being built.
		containerBuilder.RegisterComposablePartCatalog(filteredPluginModules);

		foreach (var module in PluginsAutofacModules)
		{
			var localModule = module;

			// The module and version are logged on a thread-pool task that registration does not
			// wait for. The log line may therefore appear after later registrations.
			Task.Run(() =>
			{
				var version = Assembly.GetAssembly(localModule.GetType())?.GetName().Version.ToString();
				RegisterLogger.Info("Registering module: {0}, Version: {1}", localModule, version);
			});

			containerBuilder.RegisterModule(module);
		}
	}

	/// <summary>
	/// Any exception from plugin registration is logged as fatal and swallowed. Plugin catalogs and
	/// modules already added to the builder before the failure stay registered, and the container
	/// is still built.
	/// </summary>
	private void RegisterPluginsWrapper(ContainerBuilder containerBuilder)
	{
		try
		{
			RegisterPlugins(containerBuilder);
		}
		catch (Exception ex)
		{
			RegisterLogger.Fatal(ex, "Failed to register plugin.");

			if (ex is ReflectionTypeLoadException reflectionTypeLoadException)
			{
				foreach (var loaderException in reflectionTypeLoadException.LoaderExceptions)
				{
					RegisterLogger.Fatal(loaderException, "Failed to register plugin. Load exception: ");
				}
			}
		}
	}

	/// <summary>
	/// SessionService and SessionManager use RegisterMonitorInstance, while most other session
	/// types are single instances. A few adapters and providers use RegisterType.
	/// </summary>
	private static void RegisterSessionSingletons(ContainerBuilder containerBuilder)
	{
		containerBuilder.RegisterMonitorInstance<SessionService, ISessionService>();
		containerBuilder.RegisterSingleInstance<SessionSummaryService, ISessionSummaryService>();
		containerBuilder.RegisterSingleInstance<FileSessionService, IFileSessionService>();
		containerBuilder.RegisterSingleInstance<TransientDataSourceFactory, ITransientDataSourceFactory>();
		containerBuilder.RegisterSingleInstance<FileSessionWatcherService, IFileSessionWatcherService>();
		containerBuilder.RegisterMonitorInstance<SessionManager, ISessionManager>();
		containerBuilder.RegisterSingleInstance<RTASessionManagerProvider, IRTASessionManagerProvider>();
		containerBuilder.RegisterSingleInstance<RTASessionQueryService, IServiceSessionQueryService>();
		containerBuilder.RegisterSingleInstance<SessionQueryService, ISessionQueryService>();
		containerBuilder.RegisterSingleInstance<SessionManagerAdapter, ISessionManagerAdapter>();
		containerBuilder.RegisterType<FragmentedMemoryStreamAdapter, IFragmentedMemoryStreamAdapter>();
		containerBuilder.RegisterType<ClientSessionAdapter, IClientSessionAdapter>();
		containerBuilder.RegisterSingleInstance<FileSessionManagerAdapter, IFileSessionManagerAdapter>();
		containerBuilder.RegisterSingleInstance<FileSessionManager, IFileSessionManager>();
		containerBuilder.RegisterSingleInstance<FileSessionWatcherAdapter, IFileSessionWatcherAdapter>();
		containerBuilder.RegisterSingleInstance<FileSessionWatcherManager, IFileSessionWatcherManager>();
		containerBuilder.RegisterSingleInstance<SessionSummaryFactory, ISessionSummaryFactory>();
		containerBuilder.RegisterSingleInstance<SessionLoadResultFactory, ISessionLoadResultFactory>();
		containerBuilder.RegisterSingleInstance<SessionLoadRequestFactory, ISessionLoadRequestFactory>();
		containerBuilder.RegisterSingleInstance<SessionLoadWorkflow, ISessionLoadWorkflow>();
		containerBuilder.RegisterSingleInstance<SessionUnloadWorkflow, ISessionUnloadWorkflow>();
		containerBuilder.RegisterSingleInstance<SessionLoadBlockFactory, ISessionLoadBlockFactory>();
		containerBuilder.RegisterSingleInstance<SessionUnloadBlockFactory, ISessionUnloadBlockFactory>();
		containerBuilder.RegisterSingleInstance<SessionWorkflowFactory, ISessionWorkflowFactory>();
		containerBuilder.RegisterSingleInstance<SessionControllerFactory, ISessionControllerFactory>();
		containerBuilder.RegisterSingleInstance<SessionUnloadRequestFactory, ISessionUnloadRequestFactory>();
		containerBuilder.RegisterSingleInstance<SessionStateMonitorFactory, ISessionStateMonitorFactory>();
		containerBuilder.RegisterSingleInstance<SessionLoadActionStrategyFactory, ISessionLoadActionStrategyFactory>();
		containerBuilder.RegisterSingleInstance<RecordersConfigurationAdapter, IRecordersConfigurationAdapter>();
		containerBuilder.RegisterSingleInstance<Initialisers.SqlRaceCoreInitialiserWrapper, Interfaces.Initialisation.ISqlRaceCoreInitialiserWrapper>();
		containerBuilder.RegisterSingleInstance<Data.SQLite.SqliteConfigurationReaderWriter, Api.Data.SQLite.ISqliteConfigurationReaderWriter>();
		containerBuilder.RegisterSingleInstance<Data.SQLite.SqliteConfigurationService, Data.SQLite.ISqliteConfigurationService>();
		containerBuilder.RegisterSingleInstance<SessionReferenceService, ISessionReferenceService>();
		containerBuilder.RegisterSingleInstance<LicenceService, ILicenceService>();
		containerBuilder.RegisterSingleInstance<ProgressSessionProcessingStatusUpdateFactory, IProgressSessionProcessingStatusUpdateFactory>();
		containerBuilder.RegisterSingleInstance<SessionExportService, ISessionExportService>();
		containerBuilder.RegisterType<SessionSourceTypeProvider, ISessionSourceTypeProvider>();
	}

	/// <summary>
	/// Registers the bulk of platform services. Where the same service is registered twice, Autofac
	/// uses the later registration for a single resolve. Helper methods are called partway through,
	/// so their services count as registered at that position. The subclass hook runs last, which
	/// lets a subclass replace any default registered here.
	/// </summary>
	private void RegisterSingletons(ContainerBuilder containerBuilder)
	{
		containerBuilder.RegisterModule<FormattingModule>();
		containerBuilder.RegisterModule<MetricsModule>();
		containerBuilder.RegisterSingleInstance<SchedulerProvider, ISchedulerProvider>();
		containerBuilder.RegisterSingleInstance<ComponentResolver, IComponentResolver>();
		containerBuilder.RegisterSingleInstance<Controller, IController>();
		containerBuilder.RegisterSingleInstance<SignalBus, ISignalBus>();
		containerBuilder.RegisterSingleInstance<SystemEnvironmentInfoProvider, ISystemEnvironmentInfoProvider>();
		containerBuilder.RegisterSingleInstance<AssemblyInfoProvider, IAssemblyInfoProvider>();
		containerBuilder.RegisterSingleInstance<FileSystemProvider, IFileSystemProvider>();
		containerBuilder.RegisterSingleInstance<FileService, IFileService>();
		containerBuilder.RegisterSingleInstance<AtlasFileWatcherFactory, IAtlasFileWatcherFactory>();
		containerBuilder.RegisterSingleInstance<AtlasEnvironmentInfoProvider, IAtlasEnvironmentInfoProvider>();
		containerBuilder.RegisterSingleInstance<AtlasPluginManager, IAtlasPluginManager>();
		containerBuilder.RegisterSingleInstance<ApplicationErrorHandlerFactory, IExceptionHandlerFactory>();
		containerBuilder.RegisterSingleInstance<InitialisationStatusCoordinator, IInitialisationStatusCoordinator>();
		containerBuilder.RegisterSingleInstance<ModelController, IModelController>();
		containerBuilder.RegisterSingleInstance<StreamWriterFactory, IStreamWriterFactory>();
		containerBuilder.RegisterSingleInstance<DefaultTimeProvider, ITimeProvider>();
		containerBuilder.RegisterSingleInstance<SystemProcessService, ISystemProcessService>();
		containerBuilder.RegisterSingleInstance<ConnectionManager, IConnectionManager>();
		containerBuilder.RegisterSingleInstance<ErrorDataConverter, IErrorDataConverter>();
		containerBuilder.RegisterSingleInstance<QueryManagerAdapter, IQueryManagerAdapter>();
		// A single PdaService instance backs both the internal and the public PDA interfaces, so
		// state held by it is shared between their users.
		containerBuilder.RegisterType<PdaService>()
			.As<IPdaServiceInternal>()
			.As<RENVINIX.Atlas.Api.Data.ParameterDataAccess.IPdaService>()
			.SingleInstance();
		containerBuilder.RegisterSingleInstance<TransientDataService, ITransientDataService>();
		containerBuilder.RegisterSingleInstance<SystemColorProvider, ICompositeSessionColorProvider>();
		containerBuilder.RegisterSingleInstance<CompositeSessionContainerControllerFactory, ICompositeSessionContainerControllerFactory>();
		containerBuilder.RegisterSingleInstance<CompositeSessionControllerFactory, ICompositeSessionControllerFactory>();
		containerBuilder.RegisterSingleInstance<TimerFactory, ITimerFactory>();
		containerBuilder.RegisterSingleInstance<InvalidateThrottleFactory, IInvalidateThrottleFactory>();
		containerBuilder.RegisterSingleInstance<TimestampService, ITimestampService>();
		containerBuilder.RegisterSingleInstance<ConnectionManagerAdapter, IConnectionManagerAdapter>();
		containerBuilder.RegisterSingleInstance<ClipboardService, IClipboardService>();
		containerBuilder.RegisterSingleInstance<StatisticsControllerFactory, IStatisticsControllerFactory>();
		RegisterDataSingletons(containerBuilder);
		containerBuilder.RegisterSingleInstance<AutoFitHelper, IAutoFitHelper>();
		containerBuilder.RegisterSingleInstance<GenericXAxisConversionService, IGenericXAxisConversionService>();
		RegisterDataRequestDependencies(containerBuilder);
		RegisterSessionSingletons(containerBuilder);
		containerBuilder.RegisterSingleInstance<WorkbookMakeSerialisable, IMakeSerialisable>();
		containerBuilder.RegisterSingleInstance<WorkbookCleanupService, IWorkbookCleanupService>();
		containerBuilder.RegisterSingleInstance<CloneService, ICloneService>();
		containerBuilder.RegisterSingleInstance<FormatStringConverter, IFormatStringConverter>();
		containerBuilder.RegisterSingleInstance<CStyleStringFormatConverter, ICStyleStringFormatConverter>();
		// Both interfaces resolve to one registry instance. Shutdown actions added through the
		// public interface are therefore the ones run when ConfigureContainer calls Shutdown
		// through the internal interface as the container is disposed.
		containerBuilder.RegisterType<ShutdownProcessRegistry>().As<IShutdownProcessRegistry, IShutdownProcessRegistryInternal>().SingleInstance();
		containerBuilder.RegisterSingleInstance<ItemCacheFactory, IItemCacheFactory>();
		containerBuilder.RegisterSingleInstance<PannerFactory, IPannerFactory>();
		RegisterParameterSingletons(containerBuilder);
		RegisterConfigurationSingletons(containerBuilder);
		containerBuilder.RegisterSingleInstance<SqlRaceMetricsSessionFactory, ISqlRaceMetricsSessionFactory>();
		containerBuilder.RegisterSingleInstance<RecordersService, IRecordersService>();
		containerBuilder.RegisterSingleInstance<DbEngineService, IDbEngineService>();
		containerBuilder.RegisterSingleInstance<DbEngineRepository, IDbEngineRepository>();
		containerBuilder.RegisterSingleInstance<RecorderConfigurationService, IRecorderConfigurationService>();
		containerBuilder.RegisterMonitorInstance<RecordersMappingManager, IRecordersMappingManager>();
		containerBuilder.RegisterMonitorInstance<LiveSessionLoadManager, ILiveSessionLoadManager>();
		containerBuilder.RegisterSingleInstance<LiveSessionLoadStrategyFactory, ILiveSessionLoadStrategyFactory>();
		containerBuilder.RegisterSingleInstance<RecorderSettingsProvider, IRecorderSettingsProvider>();
		containerBuilder.RegisterSingleInstance<FunctionService, IFunctionService>();
		containerBuilder.RegisterSingleInstance<FunctionManagerFactoryAdapter, IFunctionManagerFactoryAdapter>();
		containerBuilder.RegisterSingleInstance<FunctionFactoryAdapter, IFunctionFactoryAdapter>();
		containerBuilder.RegisterSingleInstance<FunctionConstants, IFunctionConstants >();
		containerBuilder.RegisterSingleInstance<FunctionsFactory, IFunctionsFactory>();
		containerBuilder.RegisterSingleInstance<SessionEventService, ISessionEventService>();
		containerBuilder.RegisterSingleInstance<SessionEventServiceAdapter, ISessionEventServiceAdapter>();
		containerBuilder.RegisterSingleInstance<SessionMarkerService, ISessionMarkerService>();
		containerBuilder.RegisterSingleInstance<SessionMarkerServiceAdapter, ISessionMarkerServiceAdapter>();
		containerBuilder.RegisterSingleInstance<SetNumberProvider, ISetNumberProvider>();
		containerBuilder.RegisterSingleInstance<SetNumberProvider, ICompositeSessionContainerNumberProvider>();
		RegisterXAxisMappingSingletons(containerBuilder);
		containerBuilder.RegisterSingleInstance<SystemColorProvider, ICompositeSessionContainerColorProvider>();
		// SingleInstance is the lifetime in effect, and for an open generic it means one instance
		// per closed type. For example, IPdaCache<A,B> and IPdaCache<A,C> each get their own
		// shared cache.
		containerBuilder.RegisterGeneric(typeof(PdaCache<,>))
			.As(typeof(IPdaCache<,>))
			.InstancePerDependency().SingleInstance();
		containerBuilder.RegisterGeneric(typeof(ManagedArrayDataCache<>))
			.As(typeof(IManagedArrayDataCache<>))
			.InstancePerDependency().SingleInstance();
		// No lifetime is given, so Autofac's default applies and each resolve of a closed
		// IQueueProcessor<T> creates a new processor.
		containerBuilder.RegisterGeneric(typeof(QueueProcessor<>))
			.As(typeof(IQueueProcessor<>));
		containerBuilder.RegisterSingleInstance<ThreadNamingHelper, IThreadNamingHelper>();
		containerBuilder.RegisterSingleInstance<UpdateLoop, IUpdateLoop>();
		containerBuilder.RegisterSingleInstance<WorkQueueFactory, IWorkQueueFactory>();
		containerBuilder.RegisterSingleInstance<WorkThrottlerFactory, IWorkThrottlerFactory>();
		containerBuilder.RegisterSingleInstance<SignalQueueFactory, ISignalQueueFactory>();
		containerBuilder.RegisterSingleInstance<SharedTimerFactory, ISharedTimerFactory>();
		containerBuilder.RegisterSingleInstance<EventDataProvider, IEventDataProvider>();
		containerBuilder.RegisterSingleInstance<EventDefinitionProvider, IEventDefinitionProvider>();
		containerBuilder.RegisterSingleInstance<ErrorDefinitionProvider, IErrorDefinitionProvider>();
		// Each consumer that depends on IEventFilterService gets its own filter service instance.
		containerBuilder.RegisterType<EventFilterService>().As<IEventFilterService>().InstancePerDependency();
		containerBuilder.RegisterSingleInstance<AliasingConfigurationFilePersistentService, IAliasingConfigurationPersistentService>();
		containerBuilder.RegisterSingleInstance<AliasingController, IAliasingController>();
		containerBuilder.RegisterSingleInstance<AppInsightsTelemetryClient, ITelemetryClient>();
		containerBuilder.RegisterSingleInstance<TelemetryClientAdapterFactory, ITelemetryClientAdapterFactory>();
		containerBuilder.RegisterSingleInstance<TelemetryClientAdapter, ITelemetryClientAdapter>();
		containerBuilder.RegisterSingleInstance<MetricTelemetryFactory, IMetricTelemetryFactory>();
		containerBuilder.RegisterSingleInstance<UniqueUserIdProvider, IUniqueUserIdProvider>();
		containerBuilder.RegisterSingleInstance<Factory<IFormatAdapter>, IFactory<IFormatAdapter>>();
		containerBuilder.RegisterSingleInstance<FileSerializer, IFileSerializer>();
		containerBuilder.RegisterSingleInstance<JsonFormatAdapter, IJsonFormatAdapter>();
		containerBuilder.RegisterSingleInstance<SessionSummaryFactory, ISessionSummaryFactory>();
		containerBuilder.RegisterSingleInstance<ProfilingService2, IProfilingService2>();
		containerBuilder.RegisterSingleInstance<FreeDiskSpaceMonitor, IFreeDiskSpaceMonitor>();
		containerBuilder.RegisterSingleInstance<SqlRaceCoreAdapter, ISqlRaceCoreAdapter>();
		containerBuilder.RegisterSingleInstance<SqlRaceLogManager, ISqlRaceLogManager>();
		containerBuilder.RegisterSingleInstance<XAxisMappingStore, IDefaultXAxisMappingProvider>();
		containerBuilder.RegisterSingleInstance<BestFitFactory, IBestFitFactory>();
		containerBuilder.RegisterSingleInstance<AutomationServicesRegistry, IAutomationServicesRegistry>();
		// Autofac's aggregate service support generates an IRecorderBaseDependencies
		// implementation whose members resolve their values from the container. No concrete class
		// is registered for it.
		containerBuilder.RegisterAggregateService<IRecorderBaseDependencies>();
		OnRegisterSingletons(containerBuilder);
	}

	/// <summary>
	/// Any exception from singleton registration is logged as fatal and swallowed. The
	/// registrations after the failing call, including OnRegisterSingletons, are then skipped, and
	/// the container is still built from what was registered.
	/// </summary>
	private void RegisterSingletonsWrapper(ContainerBuilder containerBuilder)
	{
		try
		{
			RegisterSingletons(containerBuilder);
		}
		catch (Exception ex)
		{
			RegisterLogger.Fatal(ex, "Failed to register singleton.");

			if (ex is ReflectionTypeLoadException reflectionTypeLoadException)
			{
				foreach (var loaderException in reflectionTypeLoadException.LoaderExceptions)
				{
					RegisterLogger.Fatal(loaderException, "Failed to register singleton. Load exception: ");
				}
			}
		}
	}

	/// <summary>
	/// Registers the logger, initialisers, colour and parameter-set providers and metric record
	/// providers. The subclass hook runs last.
	/// </summary>
	private void RegisterTransientTypes(ContainerBuilder containerBuilder)
	{
		// Both NLog and the platform define a Logger type, so the full names pick the platform
		// Logger and the platform ILogger.
		containerBuilder.RegisterType<RENVINIX.Atlas.Platform.Diagnostics.Logger, RENVINIX.Atlas.Api.Core.Diagnostics.ILogger>();
		containerBuilder.RegisterType<SystemInitialiser, ISystemInitialiser>();
		containerBuilder.RegisterType<DispatcherAdapter, IDispatcherAdapter>();
		containerBuilder.RegisterType<SystemColorProvider, ISystemColorProvider>();
		containerBuilder.RegisterType<ParameterSetProvider, IParameterSetProvider>();
		containerBuilder.RegisterType<SystemColorProvider, IParameterColorProvider>();
		containerBuilder.RegisterType<PluginVersion, IPluginVersion>();
		containerBuilder.RegisterType<FreeDiskSpaceMonitorRecorderExtension, IRecorderExtension>();
		RegisterInitialisers(containerBuilder);
		RegisterMetricsProviders(containerBuilder);
		OnRegisterTransientTypes(containerBuilder);
	}

	/// <summary>
	/// Any exception here is logged as fatal and swallowed, and the remaining transient
	/// registrations and the subclass hook are skipped. A ReflectionTypeLoadException from the
	/// assembly scans has each loader exception logged on its own.
	/// </summary>
	private void RegisterTransientTypesWrapper(ContainerBuilder containerBuilder)
	{
		try
		{
			RegisterTransientTypes(containerBuilder);
		}
		catch (Exception ex)
		{
			RegisterLogger.Fatal(ex, "Failed to register transient type.");

			if (ex is ReflectionTypeLoadException reflectionTypeLoadException)
			{
				foreach (var loaderException in reflectionTypeLoadException.LoaderExceptions)
				{
					RegisterLogger.Fatal(loaderException, "Failed to register transient type. Load exception: ");
				}
			}
		}
	}

	/// <summary>
	/// XAxisMappingRegister is registered once with SingleInstance and exposed through three
	/// interfaces, so registrations, the factory and the register all share one object. The
	/// remaining x-axis, time-mode and mapping-table services follow as single instances.
	/// </summary>
	private static void RegisterXAxisMappingSingletons(ContainerBuilder containerBuilder)
	{
		containerBuilder.RegisterType<XAxisMappingRegister>()
			.As<IXAxisMappingRegistrations, IXAxisMappingFactory, IXAxisMappingRegister>()
			.SingleInstance();
		containerBuilder.RegisterSingleInstance<XAxisMappingAdapterFactory, IXAxisMappingAdapterFactory>();
		containerBuilder.RegisterSingleInstance<XAxisMappedDataSourceFactory, IXAxisMappedDataSourceFactory>();
		containerBuilder.RegisterSingleInstance<XAxisMappingInstanceFactory, IXAxisMappingInstanceFactory>();
		containerBuilder.RegisterSingleInstance<TimeModeMapping, ITimeModeMapping>();
		containerBuilder.RegisterSingleInstance<TimeModeMappingRegistration, ITimeModeMappingRegistration>();
		containerBuilder.RegisterSingleInstance<TimeModeAxisFactory, ITimeModeAxisFactory>();
		containerBuilder.RegisterSingleInstance<TimeFormatProvider, ITimeFormatProvider>();
		containerBuilder.RegisterSingleInstance<TimebaseInteractionAssistant, ITimebaseInteractionAssistant>();
		containerBuilder.RegisterSingleInstance<MappingTablesFactory, IMappingTablesFactory>();
		containerBuilder.RegisterSingleInstance<LapBasedMappingTablesInfoStoreFactory, ILapBasedMappingTablesInfoStoreFactory>();
	}

	/// <summary>
	/// Resolving these two services forces their single instances to be constructed before database
	/// configuration, metrics and monitor instances are initialized. The resolved values are
	/// discarded, because construction is the only effect needed.
	/// </summary>
	private void ResolvePlatformWideSingletons()
    {
        Container.Resolve<IXAxisMappingRegistrations>();
        Container.Resolve<IEventDataProvider>();
    }

    #endregion
}
