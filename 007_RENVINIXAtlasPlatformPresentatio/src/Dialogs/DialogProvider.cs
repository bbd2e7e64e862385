/*
 * Opens the application's dialogs and returns what the user chose. Most methods follow the same
 * path. CreateWindow asks the view factory for a window by a resource view name and gives it an
 * owner: the caller's window, or otherwise the host window from the view registry. The method then
 * casts the window's DataContext to that dialog's view model interface, sets its title, message
 * and initial data, and shows the window, either modally (blocking until it closes, then reading
 * DialogResult) or modelessly. File and folder pickers skip the view factory and use Windows Forms
 * dialogs directly. When a view cannot be created, the error is logged and the method returns
 * nothing, an empty string, Cancel or null.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using RENVINIX.Atlas.Api;
    using RENVINIX.Atlas.Api.AxisMapping;
    using RENVINIX.Atlas.Api.Configuration;
    using RENVINIX.Atlas.Api.Core.Diagnostics;
    using RENVINIX.Atlas.Api.Data.DataSource;
    using RENVINIX.Atlas.Api.Data.Sessions;
    using RENVINIX.Atlas.Api.Presentation;
    using RENVINIX.Atlas.Api.Presentation.Dialogs;
    using RENVINIX.Atlas.Api.Presentation.Views;
    using RENVINIX.Atlas.Api.Presentation.ViewModels;
    using RENVINIX.Atlas.Api.Presentation.Windows;
    using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;
    using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
    using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

    /// <summary>
    /// Keeps no state of its own apart from the injected services, so each call builds and shows a
    /// fresh window.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class DialogProvider : IDialogProvider
    {
        /// <summary>
        /// Used only by ShowExceptionDialog, to put the full exception text on the clipboard.
        /// </summary>
        private readonly IClipboardService clipboardService;

        private readonly ILogger logger;

        /// <summary>
        /// Builds every dialog window, and also the print option views placed inside the print
        /// dialog.
        /// </summary>
        private readonly IViewFactory viewFactory;

        /// <summary>
        /// Provides the host window that becomes the owner when a caller passes no owner.
        /// </summary>
        private readonly IViewRegistry viewRegistry;

        private readonly IXAxisMappingPluginSelector xAxisMappingPluginSelector;

        public DialogProvider(
            IClipboardService clipboardService,
            ILogger logger,
            IViewFactory viewFactory,
            IViewRegistry viewRegistry,
            IXAxisMappingPluginSelector xAxisMappingPluginSelector)
        {
            this.clipboardService = clipboardService;
            this.logger = logger;
            this.viewFactory = viewFactory;
            this.viewRegistry = viewRegistry;
            this.xAxisMappingPluginSelector = xAxisMappingPluginSelector;
        }

        /// <summary>
        /// Hands the call straight to the injected selector; no dialog is built here.
        /// </summary>
        public IXAxisMappingRegistration SelectXAxisMappingPlugin(IWindow owner) => this.xAxisMappingPluginSelector.SelectXAxisMappingPlugin(owner);

        public void ShowColorBarDialog(Guid ownerDisplayId, IColorBarViewModel colorBarViewModel = null)
        {
            this.logger.Trace("Showing color bar dialog");

            // A null owner is always passed, so the host window from the view registry becomes the
            // owner.
            var dialog = this.CreateWindow<IColorBarDialog>(null, PresentationResources.ColorBarDialog);
            if (dialog is null)
            {
                return;
            }

            // The DataContext is cast to the concrete view model class rather than an interface,
            // so the view must bind that exact type or the cast throws InvalidCastException.
            var viewModel = (ColorBarDialogViewModel)dialog.DataContext;
            viewModel.OwnerDisplayId = ownerDisplayId;
            viewModel.Title = PresentationResources.ColorBarDialogTitle;
            // When no color bar view model is given, null is passed as the active title.
            viewModel.SetActiveColorBar(colorBarViewModel?.Title);

            // Blocks until the user closes the dialog; nothing is read back afterwards.
            ShowModalWindow(dialog);
        }

        public void ShowDatabaseConnectionManagerDialog(IWindow owner)
        {
            this.logger.Trace("Showing database connection manager dialog");

            var dialog = this.CreateWindow<IDatabaseConnectionDialog>(owner, PresentationResources.DatabaseConnectionDialog);
            if (dialog is null)
            {
                return;
            }

            var viewModel = (IDatabaseConnectionDialogViewModel)dialog.DataContext;
            viewModel.Title = PresentationResources.DatabaseConnectionDialogTitle;
            viewModel.Message = PresentationResources.DatabaseConnectionsMessageText;

            ShowModalWindow(dialog);
        }

        public void ShowDatabaseConnectionProperties(IDatabaseConnection databaseConnection = null, IWindow owner = null)
        {
            this.logger.Trace("Showing database connection properties");

            var dialog = this.CreateWindow<IDatabaseConnectionProperties>(owner, PresentationResources.DatabaseConnectionPropertiesDialog);
            if (dialog is null)
            {
                return;
            }

            var viewModel = (IDatabaseConnectionPropertiesViewModel)dialog.DataContext;
            viewModel.Title = PresentationResources.DatabaseConnectionPropertiesTitle;
            viewModel.Message = PresentationResources.DatabaseConnectionDetailsTitle;
            // The connection is passed on unchanged, including null, which is the parameter's
            // default.
            viewModel.Initialise(databaseConnection);

            ShowModalWindow(dialog);
        }

        public void ShowErrorMessageBox(string message, string title = null, IWindow owner = null, bool isModal = false)
        {
            // A null or empty title falls back to the standard error title.
            if (string.IsNullOrEmpty(title))
            {
                title = PresentationResources.ErrorMessageTitle;
            }

            this.logger.Trace("Showing error message box: {0} - {1}", title, message);
            // isModal decides whether the call blocks until the box is closed or returns at once.
            if (isModal)
            {
                this.ShowModalMessageDialog(owner, title, message, isError: true);
                return;
            }

            this.ShowMessageDialog(owner, title, message, isError: true);
        }

        public void ShowExceptionDialog(Exception exception, IWindow owner)
        {
            // The clipboard receives ToString(), which includes the exception type and stack
            // trace. The dialog shows only Message, inserted into the format text.
            this.clipboardService.CopyToClipboard(exception.ToString());
            this.logger.Trace("Showing exception dialog: {0}", exception.Message);

            this.ShowMessageDialog(
                owner,
                PresentationResources.ErrorMessageTitle,
                string.Format(PresentationResources.ErrorMessageContextText, exception.Message),
                isError: true);
        }

        /// <summary>
        /// Shows the older, folder-only dialog.
        /// </summary>
        /// <param name="defaultPath">The default path.</param>
        /// <param name="message">The message.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="showNewFolderButton">if set to <c>true</c> [show new folder button].</param>
        /// <returns>the end folder.</returns>
        public string ShowFolderBrowserDialog(string defaultPath = null, string message = null, IWindow owner = null, bool showNewFolderButton = true)
        {
            this.logger.Trace("Showing folder browser dialog: {0}", defaultPath);

            // The using declaration disposes the Windows Forms dialog when the method returns.
            using var dialog = new System.Windows.Forms.FolderBrowserDialog
            {
                RootFolder = System.Environment.SpecialFolder.Desktop,
                SelectedPath = defaultPath,
                ShowNewFolderButton = showNewFolderButton
            };

            // Cancelling returns string.Empty, not null, so callers test for an empty string.
            return (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) ? dialog.SelectedPath : string.Empty;
        }

        public void ShowIndexingFolderDialog(IWindow owner)
        {
            this.logger.Trace("Showing folder indexing dialog");

            var dialog = this.CreateWindow<IFolderIndexingDialog>(owner, PresentationResources.FolderIndexingDialog);
            if (dialog is null)
            {
                return;
            }

            var viewModel = (IFolderIndexingDialogViewModel)dialog.DataContext;
            viewModel.Title = PresentationResources.FolderIndexingDialogTitle;
            viewModel.Message = PresentationResources.FolderIndexingMessageText;

            ShowModalWindow(dialog);
        }

        /// <summary>
        /// This overload starts the properties view model from a path string. The overload below
        /// uses a folder data source and shows the same view.
        /// </summary>
        public void ShowIndexingFolderProperties(IWindow owner = null, string defaultPath = null)
        {
            this.logger.Trace("Showing folder indexing properties");

            var dialog = this.CreateWindow<IFolderIndexingProperties>(owner, PresentationResources.FolderIndexingPropertiesDialog);
            if (dialog is null)
            {
                return;
            }

            var viewModel = (IFolderIndexingPropertiesViewModel)dialog.DataContext;
            viewModel.Title = PresentationResources.FolderIndexingPropertiesTitle;
            viewModel.Message = PresentationResources.FolderIndexingDetailsTitle;
            viewModel.Initialise(defaultPath);

            ShowModalWindow(dialog);
        }

        /// <summary>
        /// Same dialog and titles as the path overload; only the value passed to Initialise
        /// differs.
        /// </summary>
        public void ShowIndexingFolderProperties(IFolderDataSource dataSource = null, IWindow owner = null)
        {
            this.logger.Trace("Showing folder indexing properties");

            var dialog = this.CreateWindow<IFolderIndexingProperties>(owner, PresentationResources.FolderIndexingPropertiesDialog);

            if (dialog is null)
            {
                return;
            }

            var viewModel = (IFolderIndexingPropertiesViewModel)dialog.DataContext;
            viewModel.Title = PresentationResources.FolderIndexingPropertiesTitle;
            viewModel.Message = PresentationResources.FolderIndexingDetailsTitle;
            viewModel.Initialise(dataSource);

            ShowModalWindow(dialog);
        }

        public string ShowInputLabelDialog(IWindow owner, string message, string defaultValue = null)
        {
            this.logger.Trace("Showing input label dialog");

            var dialog = this.CreateWindow<IInputLabelDialog>(owner, PresentationResources.InputLabelDialog);
            if (dialog is null)
            {
                // A failed view creation returns the same empty string as a cancel, so callers
                // cannot tell the two apart.
                return string.Empty;
            }

            var viewModel = (IInputLabelDialogViewModel)dialog.DataContext;
            viewModel.Title = PresentationResources.InputLabelDialogTitle;
            viewModel.Message = message;
            viewModel.Initialise(defaultValue);

            ShowModalWindow(dialog);

            // DialogResult is read after the modal window has closed; any result other than OK
            // gives an empty string.
            if (viewModel.DialogResult != DialogResult.OK)
            {
                return string.Empty;
            }

            // Value is read only once OK has been confirmed.
            return viewModel.Value;
        }

        public IWindow ShowManualMessageBox(
            string message,
            Action summaryAction,
            string actionButtonName,
            Action closedAction = null,
            IWindow owner = null,
            bool showCancelButton = false)
        {
            this.logger.Trace("Showing Manual message box: {0}", message);
            // Returns the modeless window so a caller can later change its text with
            // UpdateManualMessageContent; null if the view could not be created.
            return this.ShowManualMessageWindow(owner, PresentationResources.MessageBoxTitle, message, showCancelButton, summaryAction, closedAction, actionButtonName);
        }

        public void ShowOkMessageBox(string message, IWindow owner)
        {
            this.logger.Trace("Showing OK message box: {0}", message);
            // Modeless: the call returns as soon as the box is on screen.
            this.ShowMessageDialog(owner, PresentationResources.MessageBoxTitle, message, isError: false);
        }

        public string ShowOpenFileDialog(string filter, string initialFolder = null)
        {
            this.logger.Trace("Showing open file dialog: {0} - {1}", filter, initialFolder);

            // Single selection, and the chosen file must already exist.
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = filter,
                CheckFileExists = true,
                Multiselect = false,
                ReadOnlyChecked = false
            };

            // InitialDirectory is set only when a folder is given; otherwise the dialog chooses
            // its own start directory.
            if (initialFolder != null)
            {
                dialog.InitialDirectory = initialFolder;
            }

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return string.Empty;
            }

            return dialog.FileName;
        }

        public string[] ShowOpenMultiFileDialog(string filter, string initialFolder = null)
        {
            this.logger.Trace("Showing open multi-file dialog: {0} - {1}", filter, initialFolder);

            // Same setup as the single-file dialog, but Multiselect lets the user pick several
            // files.
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = filter,
                CheckFileExists = true,
                Multiselect = true,
                ReadOnlyChecked = false
            };

            if (initialFolder != null)
            {
                dialog.InitialDirectory = initialFolder;
            }

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                // Cancelling returns an empty array rather than null.
                return Array.Empty<string>();
            }

            return dialog.FileNames;
        }

        public void ShowPrintDialog(IPrintableDisplayViewModel viewModel, bool skipPrintPreview)
        {
            this.logger.Trace("Showing print dialog");

            // The print dialog always gets a null owner, so the host window owns it. It is
            // requested as a plain IWindow and its DataContext is cast to the print view model.
            var dialog = this.CreateWindow<IWindow>(null, PresentationResources.PrintDialogView);

            if (dialog is null)
            {
                return;
            }

            var dialogViewModel = (IPrintDialogViewModel)dialog.DataContext;
            // The title is the display title, a space, then the suffix; for example "Speed"
            // becomes "Speed " followed by the preview suffix.
            dialogViewModel.Title = viewModel.Title + " " + PresentationResources.PrintPreviewTitleSuffix;
            dialogViewModel.PrintTargetViewModel = viewModel;
            dialogViewModel.SkipPrintPreview = skipPrintPreview;

            // PrintOptions may be null, and then the dialog shows no option views.
            if (viewModel.PrintOptions != null)
            {
                foreach (var option in viewModel.PrintOptions)
                {
                    // Each option's view is created with the print dialog as its parent and added
                    // with the option's header, in the order the options are listed.
                    var optionView = this.viewFactory.CreateView<IView>(option.ViewRegistration.ViewName, dialog);
                    dialogViewModel.PrintOptionViewModels.Add(new PrintOptionViewModel(option.Header, optionView));
                }
            }

            ShowModalWindow(dialog);
        }

        public string ShowSaveFileDialog(string filter, string initialFolder = null, string fileName = null)
        {
            // OverwritePrompt, Title, FilterIndex and SupportMultiDottedExtensions are not set
            // here, so they keep the defaults of SaveFileDialogOptions.
            var options = new SaveFileDialogOptions
            {
                Filter = filter,
                ValidateNames = true,
                CheckPathExists = true,
                CheckFileExists = false,
                CreatePrompt = false,
                AddExtension = true,
                FileName = fileName,
                DefaultExt = "wbkx", // required to override windows behavior which resets the default extension to the previous selected file type
                InitialDirectory = initialFolder
            };
            return ShowSaveFileDialog(options);
        }

        public string ShowSaveFileDialog(SaveFileDialogOptions options)
        {
            // Every option is copied onto the Windows Forms dialog; nothing is validated or
            // changed on the way.
            var dialog = new System.Windows.Forms.SaveFileDialog
            {
                Filter = options.Filter,
                ValidateNames = options.ValidateNames,
                CheckPathExists = options.CheckPathExists,
                CheckFileExists = options.CheckFileExists,
                OverwritePrompt = options.OverwritePrompt,
                CreatePrompt = options.CreatePrompt,
                AddExtension = options.AddExtension,
                FileName = options.FileName,
                DefaultExt = options.DefaultExt,
                InitialDirectory = options.InitialDirectory,
                Title = options.Title,
                FilterIndex = options.FilterIndex,
                SupportMultiDottedExtensions = options.SupportMultiDottedExtensions,
            };

            // Cancelling returns string.Empty; on OK the full chosen path is returned.
            return dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ? string.Empty : dialog.FileName;
        }

        public void ShowServiceConnectionManagerDialog(IWindow owner)
        {
            this.logger.Trace("Showing service connection dialog");

            // Requested as a plain IWindow; the view must still bind an
            // IServiceConnectionDialogViewModel or the cast below throws.
            var dialog = this.CreateWindow<IWindow>(owner, PresentationResources.ServiceConnectionDialog);
            if (dialog is null)
            {
                return;
            }

            var viewModel = (IServiceConnectionDialogViewModel)dialog.DataContext;
            viewModel.Title = PresentationResources.ServiceConnectionDialogTitle;
            viewModel.Message = PresentationResources.ServiceConnectionsMessageText;

            ShowModalWindow(dialog);
        }

        public void ShowServiceConnectionProperties(IServiceDataSource serviceDataSource = null, IWindow owner = null)
        {
            this.logger.Trace("Showing service connection properties");

            var dialog = this.CreateWindow<IServiceConnectionProperties>(owner, PresentationResources.ServiceConnectionPropertiesDialog);
            if (dialog is null)
            {
                return;
            }

            var viewModel = (IServiceConnectionPropertiesViewModel)dialog.DataContext;
            viewModel.Title = PresentationResources.ServiceConnectionPropertiesTitle;
            // Unlike the other properties dialogs, no Message is set here, only the title before
            // Initialise.
            viewModel.Initialise(serviceDataSource);

            ShowModalWindow(dialog);
        }

        public string ShowSetSelectionDialog(IReadOnlyCollection<ICompositeSessionContainerController> sets, ICompositeSessionContainerController selectedSet, bool newSetOption, string message, string title = "")
        {
            this.logger.Trace("Showing set selection dialog");

            // No owner parameter exists here, so the host window from the view registry always
            // owns the dialog.
            var dialog = this.CreateWindow<ISetSelectionDialog>(owner: null, PresentationResources.SetSelectionDialog);
            if (dialog is null)
            {
                return string.Empty;
            }

            var viewModel = (ISetSelectionDialogViewModel)dialog.DataContext;
            // An empty or omitted title (the default is "") falls back to the standard set
            // selection title.
            viewModel.Title = string.IsNullOrEmpty(title) ? PresentationResources.SetSelectionDialogTitle : title;
            viewModel.CompositeSessionContainerControllers = sets;
            viewModel.NewSetOption = newSetOption;
            viewModel.Message = message;

            // The preselection and the returned value are display names, not controller objects. A
            // null selectedSet leaves the view model's own initial selection.
            if (selectedSet != null)
            {
                viewModel.SelectedSet = selectedSet.DisplayName;
            }

            ShowModalWindow(dialog);

            if (viewModel.DialogResult != DialogResult.OK)
            {
                return string.Empty;
            }

            // Returns the selected set's display name only when the dialog ended with OK.
            return viewModel.SelectedSet;
        }

        public DialogResult ShowYesNoCancelMessageBox(string message, IWindow owner)
        {
            this.logger.Trace("Showing Yes No Cancel message box: {0}", message);
            // Yes/No/Cancel and Yes/No share one helper; the only difference is the
            // showCancelButton flag.
            return this.ShowYesNoCancelDialog(owner, PresentationResources.MessageBoxTitle, message, showCancelButton: true);
        }

        public DialogResult ShowYesNoMessageBox(string message, IWindow owner)
        {
            this.logger.Trace("Showing Yes No message box: {0}", message);
            return this.ShowYesNoCancelDialog(owner, PresentationResources.MessageBoxTitle, message, showCancelButton: false);
        }

        public void UpdateManualMessageContent(IWindow theWindow, string updatedMessage)
        {
            // A null window or a null DataContext gives a null view model and the call does
            // nothing. A DataContext of another type makes the cast throw.
            var viewModel = (IManualMessageDialogViewModel)theWindow?.DataContext;
            if (viewModel is null)
            {
                return;
            }

            viewModel.Message = updatedMessage;
        }

        /// <summary>
        /// Creates the view with no parent, logs an error and returns null if the factory returns
        /// null, and otherwise sets the owner before returning it. Every dialog method relies on
        /// this null to stop early.
        /// </summary>
        private T CreateWindow<T>(IWindow owner, string viewName)
            where T : class, IWindow
        {
            var view = this.viewFactory.CreateView<T>(viewName, null);
            if (view is null)
            {
                this.logger.Error("Failed to create view " + viewName);
                return null;
            }

            this.SetWindowOwner(view, owner);

            return view;
        }

        /// <summary>
        /// With no owner, the view registry sets the host window. Otherwise the IWindow is cast to
        /// a WPF Window, which throws InvalidCastException if the owner is not one.
        /// </summary>
        private void SetWindowOwner(IWindow window, IWindow owner)
        {
            if (owner is null)
            {
                this.viewRegistry.SetHostWindowOn(window);
                return;
            }

            window.Owner = (System.Windows.Window)owner;
        }

        /// <summary>
        /// Modeless version: Show returns at once and Activate brings the box to the front. Nothing
        /// is read back afterwards.
        /// </summary>
        private void ShowMessageDialog(IWindow owner, string title, string message, bool isError)
        {
            var dialog = this.CreateWindow<IOkMessageDialog>(owner, PresentationResources.OkMessageDialog);
            if (dialog is null)
            {
                return;
            }

            var viewModel = (IOkMessageDialogViewModel)dialog.DataContext;
            viewModel.IsError = isError;
            viewModel.Message = message;
            viewModel.Title = title;

            dialog.Show();
            dialog.Activate();
        }

        /// <summary>
        /// Same setup as ShowMessageDialog, but the box is shown modally, so the caller waits until
        /// it is closed.
        /// </summary>
        private void ShowModalMessageDialog(IWindow owner, string title, string message, bool isError)
        {
            var dialog = this.CreateWindow<IOkMessageDialog>(owner, PresentationResources.OkMessageDialog);
            if (dialog is null)
            {
                return;
            }

            var viewModel = (IOkMessageDialogViewModel)dialog.DataContext;
            viewModel.IsError = isError;
            viewModel.Message = message;
            viewModel.Title = title;

            ShowModalWindow(dialog);
        }

        /// <summary>
        /// ShowDialog blocks until the window closes, so Activate runs only afterwards.
        /// </summary>
        private static void ShowModalWindow(IWindow window)
        {
            window.ShowDialog();
            window.Activate();
        }

        /// <summary>
        /// If the view cannot be created, Cancel is returned, so callers treat the failure as a
        /// cancelled choice.
        /// </summary>
        private DialogResult ShowYesNoCancelDialog(IWindow owner, string title, string message, bool showCancelButton)
        {
            var dialog = this.CreateWindow<IYesNoCancelMessageDialog>(owner, PresentationResources.YesNoCancelDialog);
            if (dialog is null)
            {
                return DialogResult.Cancel;
            }

            var viewModel = (IYesNoCancelMessageDialogViewModel)dialog.DataContext;
            viewModel.ShowCancelButton = showCancelButton;
            viewModel.Message = message;
            viewModel.Title = title;

            ShowModalWindow(dialog);

            // Returns whatever result the dialog's view model recorded when the window closed.
            return viewModel.DialogResult;
        }

        private IWindow ShowManualMessageWindow(
            IWindow owner,
            string title,
            string message,
            bool showCancelButton,
            Action summaryAction,
            Action closedAction,
            string actionButtonName)
        {
            var dialog = this.CreateWindow<IManualMessageDialog>(owner, PresentationResources.ManualMessageDialog);
            if (dialog is null)
            {
                return null;
            }

            var viewModel = (IManualMessageDialogViewModel)dialog.DataContext;
            viewModel.ShowCancelButton = showCancelButton;
            viewModel.Message = message;
            viewModel.Title = title;
            viewModel.ActionButtonAction = summaryAction;
            viewModel.ActionButtonName = actionButtonName;

            // The closed action is assigned only when one is given, so otherwise the view model
            // keeps whatever it already holds.
            if (closedAction is not null)
            {
                viewModel.ClosedButtonAction = closedAction;
            }

            // Shown modelessly and returned to the caller, who can keep it to update or close it.
            dialog.Show();
            dialog.Activate();
            return dialog;
        }
    }
}
