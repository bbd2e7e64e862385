using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.Plugins;
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Initialisers;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using System.Reactive.Disposables;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    ///     Initialises atlas display plugins.
    /// </summary>
    internal sealed class DisplayPluginInitialiser : PluginInitialiserBase, IDisplayPluginInitialiser
    {
        /// <summary>
        ///     Initialses a new instance of the <see cref="DisplayPluginInitialiser"/>
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="displayPlugins">Display plugins</param>
        /// <param name="displayRegistry">Display registry</param>
        /// <param name="viewRegistry">View registry</param>
        /// <param name="menuRegistry">Menu registry</param>
        /// <param name="toolbarRegistry">Toolbar registry</param>
        /// <param name="signalBus">Signal bus</param>
        /// <param name="atlasPluginManager">Atlas plugin manager interface</param>
        public DisplayPluginInitialiser(ILogger logger
            , IEnumerable<IAtlasDisplayPlugin> displayPlugins
            , IDisplayRegistry displayRegistry
            , IViewRegistry viewRegistry
            , IMenuRegistry menuRegistry
            , IToolbarRegistry toolbarRegistry
            , ISignalBus signalBus
            , IAtlasPluginManager atlasPluginManager)
            : base(logger, displayPlugins)
        {
            signalSubscriptions = new CompositeDisposable();

            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
            this.menuRegistry = menuRegistry;
            this.toolbarRegistry = toolbarRegistry;
            this.signalBus = signalBus;

            this.atlasPluginManager = atlasPluginManager;
        }

        /// <summary>
        ///     The priority of this initialisation.
        /// </summary>
        public Priority InitialisationPriority => Priority.First;

        /// <summary>
        ///     Text associated with initialsing the plugins.
        /// </summary>
        public string InitialisationText => PresentationResources.InitialisationTextDisplayPluginInitialiser;

        /// <summary>
        ///     Initialises the plugins.
        /// </summary>
        /// <returns>
        ///     Result of the initialisation
        /// </returns>
        public InitialisationResult Initialise()
        {
            // Plugins are loaded first so that their display registrations exist before the menu
            // and toolbar below read the display registry.
            InitialisePlugins(PresentationResources.PluginManagerGroupDisplayPlugins, atlasPluginManager);

            InitialiseMenu();
            InitialiseToolbar();
            InitialiseColorBarControl();

            // Sent only after the menu, toolbar and colour-bar view are registered, so a listener
            // can rely on all of them. Every path here returns Success, so a failure can only
            // surface as an exception.
            signalBus.Send(new DisplayPluginInitialised());
            return InitialisationResult.Success;
        }

        /// <summary>
        ///     Create add display command.
        /// </summary>
        /// <param name="displayName">Display name</param>
        /// <returns>Command</returns>
        private ICommand CreateAddDisplayCommand(string displayName) => new DelegateCommand(() => signalBus.Send(new AddDisplay(new AddDisplayArgs(displayName, string.Empty))));

        /// <summary>
        ///     Initialises the ColorBarControl.
        /// </summary>
        private void InitialiseColorBarControl() => viewRegistry.RegisterView(PresentationResources.ColorBarControl, typeof(Wpf.Interfaces.UserControls.IColorBarControl), typeof(IColorBarControlViewModel));

        /// <summary>
        ///     Initialises the menu.
        /// </summary>
        private void InitialiseMenu()
        {
            // Menu position index, counted in name order, so the first display alphabetically gets
            // 0, the next 1, and so on.
            var i = 0;

            // Dynamically add display menu option based on registered displays, ordered by plugin name
            foreach (var displayRegistration in displayRegistry.GetAllRegistrations().Where(registration => registration.MenuRegistration != null)
                .OrderBy(x => x.MenuRegistration.Name))
            {
                // Each entry gets a fresh Guid, so running this method twice adds a duplicate set
                // of entries rather than replacing them. The command captures the display name,
                // not the menu name, because AddDisplay looks displays up by DisplayName. The
                // menu builds only the last item of each path, so the Display submenu under
                // File > New is registered with the first display.
                if (i == 0)
                {
                    menuRegistry.Register(Guid.NewGuid(), null, 0, PresentationResources.MenuFileTitle, PresentationResources.MenuFileNew, "_Display");
                }

                menuRegistry.Register(Guid.NewGuid(),
                    CreateAddDisplayCommand(displayRegistration.DisplayName),
                    i++,
                    PresentationResources.MenuFileTitle,
                    PresentationResources.MenuFileNew,
                    "_Display",
                    displayRegistration.MenuRegistration.Name);
            }
        }

        /// <summary>
        ///     Initialises the toolbar.
        /// </summary>
        private void InitialiseToolbar()
        {
            // Dynamically add display plugins based on registered displays
            // Support ordering by property name
            foreach (var displayRegistration in displayRegistry.GetAllRegistrations().Where(registration => registration.ToolbarRegistration != null)
                .OrderBy(x => x.ToolbarRegistration.Name))
            {
                // A null or empty IconUri gives no icon. A non-empty value must be an absolute
                // URI, or the Uri constructor throws and the remaining toolbar entries are not
                // registered.
                var icon = string.IsNullOrEmpty(displayRegistration.ToolbarRegistration.IconUri)
                    ? null
                    : new Uri(displayRegistration.ToolbarRegistration.IconUri);

                // With IconOnly set, the label is the empty string and the name is still passed as
                // the last argument, so the button can show an icon alone.
                toolbarRegistry.Register(Guid.NewGuid(),
                    CreateAddDisplayCommand(displayRegistration.DisplayName),
                    icon,
                    "Displays",
                    displayRegistration.ToolbarRegistration.IconOnly ? string.Empty : displayRegistration.ToolbarRegistration.Name,
                    displayRegistration.ToolbarRegistration.Name);
            }
        }

        /// <summary>
        ///     Atlas plugin manager.
        /// </summary>
        private readonly IAtlasPluginManager atlasPluginManager;

        /// <summary>
        ///     Display registry.
        /// </summary>
        private readonly IDisplayRegistry displayRegistry;

        /// <summary>
        ///     Disposables for signal subscriptions.
        /// </summary>
        private readonly CompositeDisposable signalSubscriptions;

        /// <summary>
        ///     Menu registry.
        /// </summary>
        private readonly IMenuRegistry menuRegistry;

        /// <summary>
        ///     Signal bus.
        /// </summary>
        private readonly ISignalBus signalBus;

        /// <summary>
        ///     Toolbar registry.
        /// </summary>
        private readonly IToolbarRegistry toolbarRegistry;

        /// <summary>
        ///     View registry.
        /// </summary>
        private readonly IViewRegistry viewRegistry;
    }
}
