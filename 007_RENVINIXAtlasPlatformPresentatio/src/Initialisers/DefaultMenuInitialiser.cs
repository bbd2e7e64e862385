/*
 * Builds the application's default menus and keyboard shortcuts, and answers the two session
 * reference signals. Initialise registers the top-level menus, then the File, View and Help items,
 * in the menu registry. It then binds input command ids to handlers through a key handling
 * service. The menu items and the shortcuts share one Guid source. Almost every command or handler
 * only sends a signal on the signal bus (open, save, full screen, title bar state, theme, about,
 * shutdown). The copy and load items also send signals, and this class subscribes to those signals
 * in its constructor, so the dialog work runs when the signal is handled.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    /// Each instance owns one menu source Guid, and registers items against it only when Initialise
    /// is called.
    /// </summary>
    internal sealed class DefaultMenuInitialiser : IDefaultMenuInitialiser
    {
        #region Fields

        // Source for the menu registry & keyboard shortcuts.

        private readonly Guid defaultMenuSource;

        // All the services required by this initialiser

        private readonly IKeyHandlingService keyHandlingService;
        /// <summary>
        /// Receives every menu item registered here, all under defaultMenuSource.
        /// </summary>
        private readonly IMenuRegistry menuRegistry;
        /// <summary>
        /// Supplies the dispatcher scheduler, which only the Exit command uses.
        /// </summary>
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        /// <summary>
        /// Shows the set selection and input label dialogs in the two session reference handlers.
        /// </summary>
        private readonly IDialogProvider dialogProvider;
        private readonly ISessionReferenceService sessionReferenceService;
        /// <summary>
        /// Lists the sets (CompositeSessionContainerControllers), adds new ones, and performs the
        /// copy and load.
        /// </summary>
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IWorkbookService workbookService;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the services, builds the key handling service and takes the session reference
        /// signals (the File menu's and any other sender's). Menus are registered when Initialise runs.
        /// </summary>
        public DefaultMenuInitialiser( IMenuRegistry menuRegistry,
            ISignalBus signalBus,
            IWorkbookService workbookService,
            IDispatcherSchedulerProvider schedulerProvider,
            IKeyHandlingServiceFactory keyHandlingServiceFactory,
            ISessionService sessionService,
            ISessionReferenceService sessionReferenceService,
            IDialogProvider dialogProvider )
        {
            this.menuRegistry = menuRegistry;
            this.signalBus = signalBus;
            this.workbookService = workbookService;
            this.schedulerProvider = schedulerProvider;
            this.sessionService = sessionService;
            this.sessionReferenceService = sessionReferenceService;
            this.dialogProvider = dialogProvider;
            // These handlers run for every SessionReferenceCopy and SessionReferenceLoad on the
            // bus, including the ones the File menu commands below send, so both paths go through
            // the same code.
            signalBus.Subscribe<SessionReferenceCopy>( HandleSessionReferenceCopy );
            signalBus.Subscribe<SessionReferenceLoad>( HandleSessionReferenceLoad );

            // A fresh Guid per instance, fixed for its lifetime, tags every menu item and shortcut
            // this class registers.
            defaultMenuSource = Guid.NewGuid();

            // The key handling service is created for the same Guid as the menu items and must
            // exist before InitialiseKeyboardShorcuts runs.
            keyHandlingService = keyHandlingServiceFactory.Create( defaultMenuSource );
        }

        #endregion

        #region IInitialise

        public Priority InitialisationPriority
        {
            get { return Priority.High; }
        }

        public string InitialisationText
        {
            get { return PresentationResources.InitialisationTextDefaultMenuInitialiser; }
        }

        /// <summary>
        /// Menus are registered first, then shortcuts. Neither step checks a result, so Success is
        /// returned unless a registration throws.
        /// </summary>
        public InitialisationResult Initialise()
        {
            InitialiseMenu();
            InitialiseKeyboardShorcuts();

            return InitialisationResult.Success;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Used as the CanExecute delegate of the Open menu command and as the guard in the Open
        /// key handler. The decision is left entirely to the workbook service.
        /// </summary>
        private bool CanChangeWorkbook()
        {
            return workbookService.CanChangeWorkbook();
        }

        private void ExecuteWindowClosingCommand()
        {
            // The shutdown signal is not sent inside the command call. Scheduler.Schedule queues
            // the send as an action on the dispatcher scheduler, so it runs when that scheduler
            // executes it.
            Scheduler.Schedule( schedulerProvider.Dispatcher, () => signalBus.Send( new SystemShutdownRequested() ) );
        }

        private void HandleHideAllTitleBars( object sender, KeyInputInfo keyInputInfo )
        {
            HideAllTitleBars();
        }

        private void HandleOpenWorkbook( object sender, KeyInputInfo keyInputInfo )
        {
            // When CanChangeWorkbook is false, the key press is dropped with no message.
            if ( CanChangeWorkbook() )
                OpenWorkbook();
        }

        private void HandleSaveAsWorkbook( object sender, KeyInputInfo keyInputInfo )
        {
            SaveAsWorkbook();
        }

        private void HandleSaveWorkbook( object sender, KeyInputInfo keyInputInfo )
        {
            SaveWorkbook();
        }

        /// <summary>
        /// Copies the reference of the only set's primary session, or of the set the user picks.
        /// </summary>
        private void HandleSessionReferenceCopy( SessionReferenceCopy signal )
        {
            // The set count picks the path. With 0 sets, FirstOrDefault gives null and nothing is
            // copied. With 1 set, its DisplayName is used with no dialog. With 2 or more, the
            // dialog picks the set.
            var sets = sessionService.CompositeSessionContainerControllers;
            var setName = sets.Count > 1 ? dialogProvider.ShowSetSelectionDialog( sets, null, false, PresentationResources.MenuFileSessionReferenceCopy ) : sets.FirstOrDefault()?.DisplayName;
            // A null or empty name, such as a dialog closed without a choice, ends the copy.
            if ( !string.IsNullOrEmpty( setName ) )
            {
                sessionService.SessionReferenceCopy( setName );
            }
        }

        /// <summary>
        /// A reference sent with the signal loads into a new set without asking; otherwise the user
        /// enters one and picks the set (or a new one) to load it into.
        /// </summary>
        private void HandleSessionReferenceLoad( SessionReferenceLoad signal )
        {
            // The default target is the set whose name equals the new-set resource label. A signal
            // that carries a reference skips both dialogs and keeps this default.
            var reference = signal.SessionReference;
            var setName = PresentationResources.SetSelectionDialogNewSet;
            if ( reference == null )
            {
                var text = dialogProvider.ShowInputLabelDialog( null, PresentationResources.MenuFileSessionReferenceLoad );
                // Blank input, or text that TryParseSessionReference rejects, ends the handler
                // with nothing loaded. On success, the out parameter replaces the null reference.
                if ( string.IsNullOrEmpty( text ) || !sessionReferenceService.TryParseSessionReference( text, signalBus, out reference ) )
                {
                    return;
                }

                // The dialog result replaces the new-set default. A null or empty result leads to
                // no set at the lookup below.
                setName = dialogProvider.ShowSetSelectionDialog( sessionService.CompositeSessionContainerControllers, null, true, PresentationResources.MenuFileSessionReferenceLoad );
            }

            // Trace: a name matching an existing set's DisplayName loads into that set. A
            // non-empty name with no match, such as the new-set label, calls
            // TryAddCompositeSessionContainer, and if that returns null nothing loads. A null or
            // empty name gives null.
            var set = sessionService.CompositeSessionContainerControllers.FirstOrDefault( s => s.DisplayName == setName )
                ?? ( string.IsNullOrEmpty( setName ) ? null : sessionService.TryAddCompositeSessionContainer() );
            if ( set != null )
            {
                // The load targets the set by its InstanceIdentifier, not by its display name.
                sessionService.SessionReferenceLoad( reference, set.InstanceIdentifier );
            }
        }

        private void HandleShowAllTitleBars( object sender, KeyInputInfo keyInputInfo )
        {
            ShowAllTitleBars();
        }

        private void HandleToggleCurrentTitleBar( object sender, KeyInputInfo keyInputInfo )
        {
            ToggleCurrentTitleBar();
        }

        private void HandleToggleFullScreen( object sender, KeyInputInfo keyInputInfo )
        {
            ToggleFullScreen();
        }

        private void HideAllTitleBars()
        {
            // The three title bar actions differ only in the SetTitleBarStateMode carried by the
            // same signal: Hide here, Show and Toggle below.
            signalBus.Send( new SetTitleBarState( SetTitleBarStateMode.Hide ) );
        }

        /// <summary>
        /// The same Open, Save, Save As, full screen and title bar actions as the menu, reached by
        /// key input. Each handler drops the sender and key info and calls the shared method. Open
        /// checks CanChangeWorkbook on this path too.
        /// </summary>
        private void InitialiseKeyboardShorcuts()
        {
            // Which keys fire each InputCommandId is not set here. The gesture texts shown in the
            // menu are separate strings given to the menu registry.
            keyHandlingService.RegisterKeyInputHandler( InputCommandId.OpenWorkbook, HandleOpenWorkbook, false );
            keyHandlingService.RegisterKeyInputHandler( InputCommandId.SaveAsWorkbook, HandleSaveAsWorkbook, false );
            keyHandlingService.RegisterKeyInputHandler( InputCommandId.SaveWorkbook, HandleSaveWorkbook, false );
            keyHandlingService.RegisterKeyInputHandler( InputCommandId.ToggleFullScreen, HandleToggleFullScreen, false );
            keyHandlingService.RegisterKeyInputHandler( InputCommandId.ToggleTitleBar, HandleToggleCurrentTitleBar, false );
            keyHandlingService.RegisterKeyInputHandler( InputCommandId.ShowAllTitleBars, HandleShowAllTitleBars, false );
            keyHandlingService.RegisterKeyInputHandler( InputCommandId.HideAllTitleBars, HandleHideAllTitleBars, false );
        }

        /// <summary>
        /// Each item is placed by a path of titles (top menu, item, optional submenu item) and an
        /// integer order. File uses orders 10 to 29, View 104 to 192, and Help 400.
        /// </summary>
        private void InitialiseMenu()
        {
            // Create the top-level menus

            InitialisePrimaryMenus();

            // File

            menuRegistry.Register( defaultMenuSource, null, 10, PresentationResources.MenuFileTitle, PresentationResources.MenuFileNew );
            // Open is the only File item given a CanExecute guard.
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( OpenWorkbook, CanChangeWorkbook ), PresentationResources.FileOpenMenuGestureText, true, false, 11, PresentationResources.MenuFileTitle,
                PresentationResources.MenuFileOpen );
            menuRegistry.Register( defaultMenuSource, null, "Ctrl + I", true, false, 12, PresentationResources.MenuFileTitle, PresentationResources.MenuFileImport );

            // Separators are items titled with MenuSeparatorTitle, each with its own order: 15,
            // 20, 25 and 28 split the File groups.
            menuRegistry.Register( defaultMenuSource, null, 15, PresentationResources.MenuFileTitle, PresentationResources.MenuSeparatorTitle );

            menuRegistry.Register( defaultMenuSource, new DelegateCommand( SaveWorkbook ), PresentationResources.FileSaveMenuGestureText, true, false, 16, PresentationResources.MenuFileTitle,
                PresentationResources.MenuFileSave );
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( SaveAsWorkbook ), PresentationResources.FileSaveAsMenuGestureText, true, false, 17, PresentationResources.MenuFileTitle,
                PresentationResources.MenuFileSaveAs );

            menuRegistry.Register( defaultMenuSource, null, 20, PresentationResources.MenuFileTitle, PresentationResources.MenuSeparatorTitle );

            menuRegistry.Register( defaultMenuSource, null, 21, PresentationResources.MenuFileTitle, "_Recent Workbooks" );
            menuRegistry.Register( defaultMenuSource, null, 25, PresentationResources.MenuFileTitle, PresentationResources.MenuSeparatorTitle );

            // Copy and Load only send signals, and those come back to the handlers subscribed in
            // the constructor. The Load signal is sent without a reference, so the user is
            // prompted.
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( SessionReferenceCopy ), PresentationResources.FileSessionReferenceCopyMenuGestureText, true, false, 26, PresentationResources.MenuFileTitle,
                PresentationResources.MenuFileSessionReferenceCopy );
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( SessionReferenceLoad ), PresentationResources.FileSessionReferenceLoadMenuGestureText, true, false, 27, PresentationResources.MenuFileTitle,
                PresentationResources.MenuFileSessionReferenceLoad );

            menuRegistry.Register( defaultMenuSource, null, 28, PresentationResources.MenuFileTitle, PresentationResources.MenuSeparatorTitle );

            // Exit goes through ExecuteWindowClosingCommand and so through the scheduled shutdown
            // send.
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( ExecuteWindowClosingCommand ), PresentationResources.FileExitMenuGestureText, true, false, 29,
                PresentationResources.MenuFileTitle, PresentationResources.MenuFileExit );

            // View

            menuRegistry.Register( defaultMenuSource, null, 150, PresentationResources.MenuViewTitle, PresentationResources.MenuSeparatorTitle );
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( ToggleFullScreen ), PresentationResources.ViewFullScreenGestureText, true, false, 151, PresentationResources.MenuViewTitle,
                PresentationResources.MenuViewFullScreen );

            menuRegistry.Register( defaultMenuSource, null, 160, PresentationResources.MenuViewTitle, PresentationResources.MenuSeparatorTitle );

            // The three title bar items show fixed gesture strings, while the matching key
            // bindings are registered by InputCommandId in InitialiseKeyboardShorcuts.
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( ToggleCurrentTitleBar ), "Ctrl + F10", true, false, 161, PresentationResources.MenuViewTitle, PresentationResources.MenuViewToggleCurrentTitleBar );
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( HideAllTitleBars ), "Ctrl + F11", true, false, 162, PresentationResources.MenuViewTitle, PresentationResources.MenuViewHideAllTitleBars );
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( ShowAllTitleBars ), "Ctrl + F12", true, false, 163, PresentationResources.MenuViewTitle, PresentationResources.MenuViewShowAllTitleBars );

            menuRegistry.Register( defaultMenuSource, null, 190, PresentationResources.MenuViewTitle, PresentationResources.MenuSeparatorTitle );
            menuRegistry.Register( defaultMenuSource, null, 191, PresentationResources.MenuViewTitle, PresentationResources.MenuViewTheme );
            // Three titles make a submenu: View, then Theme (registered at 191 with no command),
            // then MetroDark. The command sends the theme name as a literal.
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( () => signalBus.Send( new ThemeChangeRequest( "MetroDark" ) ) ), 192, PresentationResources.MenuViewTitle,
                PresentationResources.MenuViewTheme, PresentationResources.MenuViewThemeMetroDark );

            // Help

            menuRegistry.Register( defaultMenuSource, new DelegateCommand( () => signalBus.Send( new ShowAboutWindow() ) ), 400, PresentationResources.MenuHelpTitle, PresentationResources.MenuHelpAbout );
            // Registered under the View title with order 104, which places it before View's other
            // items (150 and up), even though it comes after Help in this method.
            menuRegistry.Register( defaultMenuSource, new DelegateCommand( () => signalBus.Send( new ShowPageGroups() ) ), 104, PresentationResources.MenuViewTitle, PresentationResources.MenuPageGroupsTitle );
        }

        /// <summary>
        /// The top-level orders are 1, 2, 3 and 5. This class adds no items under Tools.
        /// </summary>
        private void InitialisePrimaryMenus()
        {
            // File

            menuRegistry.Register( defaultMenuSource, null, 1, PresentationResources.MenuFileTitle );

            // View

            menuRegistry.Register( defaultMenuSource, null, 2, PresentationResources.MenuViewTitle );

            // Tools

            menuRegistry.Register( defaultMenuSource, null, 3, PresentationResources.MenuToolsTitle );

            // Help

            menuRegistry.Register( defaultMenuSource, null, 5, PresentationResources.MenuHelpTitle );
        }

        private void OpenWorkbook()
        {
            // The signal carries OpenWorkbookDetails with a null filename, so no file is named.
            signalBus.Send( new OpenWorkbook( details : new OpenWorkbookDetails( filename : null ) ) );
        }

        private void SaveAsWorkbook()
        {
            signalBus.Send( new SaveWorkbookAs() );
        }

        private void SaveWorkbook()
        {
            // Save and Save As send different signal types: WantToSaveWorkbook here and
            // SaveWorkbookAs above.
            signalBus.Send( new WantToSaveWorkbook() );
        }

        private void SessionReferenceCopy()
        {
            signalBus.Send( new SessionReferenceCopy() );
        }

        private void SessionReferenceLoad()
        {
            // Sent without a reference, so HandleSessionReferenceLoad takes the dialog path.
            signalBus.Send( new SessionReferenceLoad() );
        }

        private void ShowAllTitleBars()
        {
            signalBus.Send( new SetTitleBarState( SetTitleBarStateMode.Show ) );
        }

        private void ToggleCurrentTitleBar()
        {
            signalBus.Send( new SetTitleBarState( SetTitleBarStateMode.Toggle ) );
        }

        private void ToggleFullScreen()
        {
            // The type name is qualified because this class has a method also named
            // ToggleFullScreen, which an unqualified name would resolve to instead of the signal
            // type.
            signalBus.Send( new Api.Signals.ToggleFullScreen() );
        }

        #endregion
    }
}
