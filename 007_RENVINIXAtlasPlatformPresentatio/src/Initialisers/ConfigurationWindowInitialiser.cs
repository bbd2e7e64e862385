/*
 * Adds Tools menu entries for database connections, settings, the licence manager and the log
 * folder, plus a keyboard shortcut that opens the configuration window. The constructor creates
 * one Guid as the menu source, hands it to the key handling service factory and uses it for every
 * menu registration, so the shortcut and the menu items share one identity. Initialise registers
 * the menu first and the shortcut second, and always reports Success at Critical priority. The
 * menu commands and the shortcut call private Show methods that create a view, open a dialog or
 * start an external process, and the process launches log their failures instead of throwing.
 */
using System;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    /// Initialiser for the configuration window menu items and keyboard shortcuts.
    /// </summary>
    internal sealed class ConfigurationWindowInitialiser : IConfigurationWindowInitialiser, IInitialise

    {
        #region Constants

        /// <summary>
        /// Menu order values rise from 302 to 342 in the same sequence InitialiseMenu registers
        /// them. Each separator takes the value just below the item it comes before, for example
        /// separator 321 before settings 322 and separator 341 before the log folder at 342.
        /// </summary>
        private const int MenuOrderToolsDatabaseConnections = 302;

        /// <summary>
        /// Separator after database connections at 302; 311 starts the next block of ten, so values
        /// 303 to 310 are unused.
        /// </summary>
        private const int MenuOrderToolsDatabaseConnectionsSeparator = 311;

        private const int MenuOrderToolsSettingsSeparator = 321;

        private const int MenuOrderToolsSettings = 322;

        /// <summary>
        /// With 321 above and 331 here, the settings item at 322 has a separator on each side.
        /// </summary>
        private const int MenuOrderToolsSettingsSeparator2 = 331;

        private const int MenuOrderToolsLicence = 332;

        private const int MenuOrderToolsLicenceSeparator = 341;

        /// <summary>
        /// Last and highest order value used by this class.
        /// </summary>
        private const int MenuOrderToolsLogFolder = 342;

        #endregion

        #region Fields

        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;

        /// <summary>
        /// Read only when the log folder entry runs, to look up the folder path.
        /// </summary>
        private readonly IConfigurationService configurationService;

        private readonly IDialogProvider dialogProvider;

        private readonly IKeyHandlingService keyHandlingService;

        private readonly ILogger logger;

        private readonly IMenuRegistry menuRegistry;

        /// <summary>
        /// Created once per instance and never changed afterwards; it keys the key handling service
        /// and every menu entry this instance registers.
        /// </summary>
        private readonly Guid menuSource;

        /// <summary>
        /// Its Start method launches the licence manager location and also opens the log folder
        /// path.
        /// </summary>
        private readonly ISystemProcessService processInfoProvider;

        private readonly IViewFactory viewFactory;

        private readonly IViewRegistry viewRegistry;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationWindowInitialiser"/> class.
        /// </summary>
        /// <param name="logger">The logger instance for logging messages.</param>
        /// <param name="menuRegistry">The menu registry instance.</param>
        /// <param name="configurationService">The configuration service instance.</param>
        /// <param name="keyHandlingServiceFactory">The key handling service factory instance.</param>
        /// <param name="atlasEnvironmentInfoProvider">The atlas environment info provider service instance.</param>
        /// <param name="processInfoProvider">The process info provider service instance.</param>
        /// <param name="dialogProvider">The dialog provider instance.</param>
        /// <param name="viewFactory">The view factory.</param>
        /// <param name="viewRegistry">The view registry.</param>
        public ConfigurationWindowInitialiser ( ILogger logger, IMenuRegistry menuRegistry,
                                                IConfigurationService configurationService,
                                                IKeyHandlingServiceFactory keyHandlingServiceFactory,
                                                IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
                                                ISystemProcessService processInfoProvider,
                                                IDialogProvider dialogProvider, IViewFactory viewFactory,
                                                IViewRegistry viewRegistry )
        {
            // Dependencies are stored as given. The key handling service factory itself is not
            // kept; only the service it creates below is stored.
            this.menuRegistry = menuRegistry;
            this.configurationService = configurationService;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.processInfoProvider = processInfoProvider;
            this.dialogProvider = dialogProvider;
            this.viewFactory = viewFactory;
            this.logger = logger;

            // Generate the menu source
            menuSource = Guid.NewGuid();

            // Create a key handling service
            keyHandlingService = keyHandlingServiceFactory.Create(menuSource);
            // Assigned after the key handling service is created; nothing in the constructor reads
            // it, so its place in the sequence does not matter.
            this.viewRegistry = viewRegistry;
        }

        #endregion

        #region IInitialise Members

        /// <summary>
        /// Initialising priority for initializer.
        /// </summary>
        public Priority InitialisationPriority => Priority.Critical;

        /// <summary>
        /// Gets the initialisation text.
        /// </summary>
        /// <value>The initialisation text.</value>
        public string InitialisationText => PresentationResources.InitialisationConfigurationInitialiser;

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        public InitialisationResult Initialise()
        {
            // Initialise the menu
            InitialiseMenu();

            // Initialise the keyboard shortcuts
            InitialiseKeyboardShortcuts();

            // Return success
            return InitialisationResult.Success;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the show configuration view key event.
        /// </summary>
        /// <param name="sender">The object issuing the request.</param>
        /// <param name="keyInputInfo">The key input information instance.</param>
        private void HandleShowSessionBrowserKey(object sender, KeyInputInfo keyInputInfo)
        {
            // The shortcut ignores its sender and key information and opens the same configuration
            // window as the Tools settings menu item.
            ShowConfigurationView();
        }

        /// <summary>
        /// Initialises the keyboard shortcuts.
        /// </summary>
        private void InitialiseKeyboardShortcuts()
        {
            // Register all the globally accepted key input commands
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowConfigurationView,
                                                       HandleShowSessionBrowserKey, false);
        }

        /// <summary>
        /// Initialises the menu.
        /// </summary>
        private void InitialiseMenu()
        {
            // Add the menu items
            menuRegistry.Register(menuSource,
                                  new DelegateCommand(ShowDatabaseConnections),
                                  MenuOrderToolsDatabaseConnections,
                                  new[]
                                  {
                                      PresentationResources.MenuToolsTitle,
                                      PresentationResources.MenuToolsDatabaseConnectionsTitle
                                  });

            // Separators are registered with a null command and the separator title under Tools,
            // so they differ from items only in the missing command and their order value.
            menuRegistry.Register(menuSource, null, MenuOrderToolsDatabaseConnectionsSeparator,
                                  new[]
                                  {
                                      PresentationResources.MenuToolsTitle,
                                      PresentationResources.MenuSeparatorTitle
                                  });

            // Separators 311 and 321 sit next to each other with no item registered between them.
            menuRegistry.Register(menuSource, null, MenuOrderToolsSettingsSeparator,
                                  new[]
                                  {
                                      PresentationResources.MenuToolsTitle,
                                      PresentationResources.MenuSeparatorTitle
                                  });

            // Settings item; its visible title comes from MenuToolsOptionsTitle, and it runs
            // ShowConfigurationView just like the keyboard shortcut.
            menuRegistry.Register(menuSource,
                                  new DelegateCommand(ShowConfigurationView),
                                  MenuOrderToolsSettings,
                                  new[]
                                  {
                                      PresentationResources.MenuToolsTitle,
                                      PresentationResources.MenuToolsOptionsTitle
                                  });

            menuRegistry.Register(menuSource, null, MenuOrderToolsSettingsSeparator2,
                                  new[]
                                  {
                                      PresentationResources.MenuToolsTitle,
                                      PresentationResources.MenuSeparatorTitle
                                  });

            // Runs ShowLicenceManager, which starts an external process rather than showing a
            // view.
            menuRegistry.Register(menuSource,
                                  new DelegateCommand(ShowLicenceManager),
                                  MenuOrderToolsLicence,
                                  new[]
                                  {
                                      PresentationResources.MenuToolsTitle,
                                      PresentationResources.MenuToolsViewLicenceManagerTitle
                                  });

            menuRegistry.Register(menuSource, null, MenuOrderToolsLicenceSeparator,
                                  new[]
                                  {
                                      PresentationResources.MenuToolsTitle,
                                      PresentationResources.MenuSeparatorTitle
                                  });

            // Final item. Its command reads the log folder path from configuration each time it
            // runs, rather than fixing it at start-up.
            menuRegistry.Register(menuSource,
                                  new DelegateCommand(ShowLogFolder),
                                  MenuOrderToolsLogFolder,
                                  new[]
                                  {
                                      PresentationResources.MenuToolsTitle,
                                      PresentationResources.MenuToolsViewLogFolderTitle
                                  });
        }

        /// <summary>
        /// Shows the configuration dialogue.
        /// </summary>
        private void ShowConfigurationView()
        {
            // Create the window
            var window = viewFactory.CreateView<IConfigurationWindow>(
                PresentationResources.ConfigurationWindow, null);

            // A null window from the factory is logged, and the method returns before the host
            // window is set or anything is shown or activated.
            if (window == null)
            {
                logger.Error("Failed to create the main Configuration window.");
                return;
            }

            // Setup the window
            viewRegistry.SetHostWindowOn(window);

            // Show the window
            window.Show();

            // Activate it
            window.Activate();
        }

        /// <summary>
        /// Shows the database connections.
        /// </summary>
        private void ShowDatabaseConnections()
        {
            // Hands straight to the dialog provider with a null argument; no state of this class
            // is touched.
            dialogProvider.ShowDatabaseConnectionManagerDialog(null);
        }

        /// <summary>
        /// Shows the licence manager.
        /// </summary>
        private void ShowLicenceManager()
        {
            // The catch covers any exception from starting the process. A licence manager that
            // cannot be launched is logged with its configured location instead of escaping from
            // the menu command.
            try
            {
                processInfoProvider.Start(atlasEnvironmentInfoProvider.LicenceManagerLocation);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to launch the licence manager: " + atlasEnvironmentInfoProvider.LicenceManagerLocation, ex);
            }
        }

        /// <summary>
        /// Shows the log folder.
        /// </summary>
        private void ShowLogFolder()
        {
            string logFolder;
            // The path is looked up under three resource-named keys for diagnostics, logging and
            // log folder path, each time this command runs.
            configurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationLogging,
                                                       PlatformResources.ConfigurationLogFolderPath, out logFolder);

            try
            {
                // The folder is opened by starting its path as a process. Any exception is caught
                // and logged with the path, so it does not leave the command.
                processInfoProvider.Start(logFolder);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to display the log folder: " + logFolder, ex);
            }
        }

        #endregion
    }
}
