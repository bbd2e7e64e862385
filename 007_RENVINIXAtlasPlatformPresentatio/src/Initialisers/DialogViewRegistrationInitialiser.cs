/*
 * Maps each dialog's name resource to a view interface and its view model interface in the view
 * registry. All mappings run in the one Initialise call, at High priority, with no result checked,
 * and Success is returned. The registry is the only state and is held from construction.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    /// Public, unlike the other initialisers here, and it implements IViewRegistrationInitialiser
    /// directly rather than deriving from a base class.
    /// </summary>
    public sealed class DialogViewRegistrationInitialiser : IViewRegistrationInitialiser
    {
        #region Fields

        private readonly IViewRegistry viewRegistry;

        #endregion

        #region Constructor

        public DialogViewRegistrationInitialiser( IViewRegistry viewRegistry )
        {
            this.viewRegistry = viewRegistry;
        }

        #endregion

        #region IInitialise

        public Priority InitialisationPriority
        {
            get { return Priority.High; }
        }

        public string InitialisationText
        {
            // Uses the shared view registration text resource rather than one specific to dialogs.
            get { return PresentationResources.ViewRegistrationInitialiserText; }
        }

        public InitialisationResult Initialise()
        {
            // Each call gives a name, the view type and the view model type, in that order. The
            // same three-part form repeats for every entry.
            viewRegistry.RegisterView( PresentationResources.OkMessageDialog, typeof ( IOkMessageDialog ), typeof ( IOkMessageDialogViewModel ) );
            viewRegistry.RegisterView( PresentationResources.YesNoCancelDialog, typeof ( IYesNoCancelMessageDialog ), typeof ( IYesNoCancelMessageDialogViewModel ) );
            viewRegistry.RegisterView( PresentationResources.FolderBrowserDialog, typeof ( IFolderBrowserDialog ), typeof ( IFolderBrowserDialogViewModel ) );
            // A control rather than a dialog, registered by name in the same way as the dialogs
            // around it.
            viewRegistry.RegisterView( PresentationResources.FolderBrowserControl, typeof ( IFolderBrowserControl ), typeof ( IFolderBrowserControlViewModel ) );
            viewRegistry.RegisterView( PresentationResources.ColorBarDialog, typeof ( IColorBarDialog ), typeof ( IColorBarDialogViewModel ) );
            viewRegistry.RegisterView( PresentationResources.InputLabelDialog, typeof ( IInputLabelDialog ), typeof ( IInputLabelDialogViewModel ) );

            // The set selection view, alongside the input label view above.
            viewRegistry.RegisterView( PresentationResources.SetSelectionDialog, typeof ( ISetSelectionDialog ), typeof ( ISetSelectionDialogViewModel ) );

            // Database connection, service connection and folder indexing each register two views:
            // a dialog, and a properties view with its own view model.
            viewRegistry.RegisterView( PresentationResources.DatabaseConnectionDialog, typeof ( IDatabaseConnectionDialog ), typeof ( IDatabaseConnectionDialogViewModel ) );
            viewRegistry.RegisterView( PresentationResources.DatabaseConnectionPropertiesDialog, typeof ( IDatabaseConnectionProperties ), typeof ( IDatabaseConnectionPropertiesViewModel ) );

            viewRegistry.RegisterView( PresentationResources.ServiceConnectionDialog, typeof ( IServiceConnectionDialog ), typeof ( IServiceConnectionDialogViewModel ) );
            viewRegistry.RegisterView( PresentationResources.ServiceConnectionPropertiesDialog, typeof ( IServiceConnectionProperties ), typeof ( IServiceConnectionPropertiesViewModel ) );

            viewRegistry.RegisterView( PresentationResources.FolderIndexingDialog, typeof ( IFolderIndexingDialog ), typeof ( IFolderIndexingDialogViewModel ) );
            viewRegistry.RegisterView( PresentationResources.FolderIndexingPropertiesDialog, typeof ( IFolderIndexingProperties ), typeof ( IFolderIndexingPropertiesViewModel ) );

            // The print dialog is registered under its PrintDialogView name resource.
            viewRegistry.RegisterView( PresentationResources.PrintDialogView, typeof ( IPrintDialog ), typeof ( IPrintDialogViewModel ) );

            // Last registration before Success is returned.
            viewRegistry.RegisterView( PresentationResources.ManualMessageDialog, typeof ( IManualMessageDialog ), typeof ( IManualMessageDialogViewModel ) );

            return InitialisationResult.Success;
        }

        #endregion
    }
}
