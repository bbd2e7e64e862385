using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Api.Presentation.Dialogs
{
    /// <summary>
    /// Has methods for common dialogs in the application (error dialog, file browsers, etc).
    /// </summary>
    public interface IDialogProvider
    {
        /// <summary>
        /// Returns the chosen x-axis mapping plugin.
        /// </summary>
        IXAxisMappingRegistration SelectXAxisMappingPlugin(IWindow owner = null);

        /// <summary>
        /// Show the color bar dialog for a specific display
        /// </summary>
        /// <param name="ownerDisplayId">Unique identifier for the display</param>
        void ShowColorBarDialog(Guid ownerDisplayId, IColorBarViewModel colorBarViewModel = null);

        /// <summary>
        /// Show the database connection manager dialog.
        /// </summary>
        /// <param name="owner">Dialog owner.</param>
        void ShowDatabaseConnectionManagerDialog(IWindow owner);

        /// <summary>
        /// Shows the "Properties" dialog for a database data-source.
        /// </summary>
        /// <param name="databaseConnection">The data source to show, if null then an new one will be created.</param>
        /// <param name="owner">Dialog owner.</param>
        void ShowDatabaseConnectionProperties(IDatabaseConnection databaseConnection = null, IWindow owner = null);

        /// <summary>
        /// Show an error dialog
        /// </summary>
        void ShowErrorMessageBox(string message, string title = null, IWindow owner = null, bool isModal = false);

        /// <summary>
        /// Shows the exception dialog.
        /// </summary>
        /// <param name="exception">The exception to display.</param>
        /// <param name="owner">Dialog owner.</param>
        void ShowExceptionDialog(Exception exception, IWindow owner = null);

        /// <summary>
        /// Shows browse for folder dialog.  Please validate path before setting.
        /// </summary>
        /// <param name="message">Message displayed at the top of the tree view window.</param>
        /// <param name="owner">Dialog owner.</param>
        /// <param name="showNewFolderButton">Option to change visibility of new folder button.</param>
        /// <returns>If not null, the path of the folder the user selected.</returns>
        string ShowFolderBrowserDialog(string defaultPath = null, string message = null, IWindow owner = null, bool showNewFolderButton = true);

        /// <summary>
        /// Shows the indexing folder dialog.
        /// </summary>
        /// <param name="owner">Dialog owner.</param>
        void ShowIndexingFolderDialog(IWindow owner);

        /// <summary>
        /// Shows the "Properties" dialog for a file data-source to be used for indexing.
        /// </summary>
        /// <param name="owner">Dialog owner.</param>
        /// <param name="defaultPath">The default value for the configuration name and base path for the indexing folder.</param>
        void ShowIndexingFolderProperties(IWindow owner = null, string defaultPath = null);

        /// <summary>
        /// Shows the "Properties" dialog for a file data-source to be used for indexing.
        /// </summary>
        /// <param name="owner">Dialog owner.</param>
        void ShowIndexingFolderProperties(IFolderDataSource dataSource = null, IWindow owner = null);

        /// <summary>
        /// Returns the text the user entered.
        /// </summary>
        string ShowInputLabelDialog(IWindow owner, string message, string defaultValue = null);

        /// <summary>
        /// Open snail window with custom message and buttons.
        /// </summary>
        IWindow ShowManualMessageBox(string message, Action summaryAction, string actionButtonName, Action closedAction = null, IWindow owner = null, bool showCancelButton = false);

        /// <summary>
        /// Show an "Ok" message box with the given string as the body.
        /// </summary>
        /// <param name="message">Message body of the box.</param>
        void ShowOkMessageBox(string message, IWindow owner = null);


        /// <summary>
        /// Shows browse for file dialog.  Please validate path before setting.
        /// </summary>
        /// <param name="filter">Visual Studio filter language filter. Example: "RENVINIX Files *.renvinix|All Files *.*"</param>
        /// <param name="initialFolder">The path the file dialog should point to when opened.</param>
        /// <returns>The path the user selected, or null.</returns>
        string ShowOpenFileDialog(string filter, string initialFolder = null);

        /// <summary>
        /// Shows browse for multiple files dialog.  Please validate path before setting.
        /// </summary>
        /// <param name="filter">Visual Studio filter language filter. Example: "Wave Files *.wav|All Files *.*"</param>
        /// <param name="initialFolder">The path the file dialog should point to when opened.</param>
        /// <returns>The path the user selected, or null.</returns>
        string[] ShowOpenMultiFileDialog(string filter, string initialFolder = null);

        /// <summary>
        /// When skipPrintPreview is true the preview is not shown before printing.
        /// </summary>
        void ShowPrintDialog(IPrintableDisplayViewModel viewModel, bool skipPrintPreview);

        /// <summary>
        /// Shows browse for save file dialog.  Please validate path before setting.
        /// </summary>
        string ShowSaveFileDialog(string filter, string initialFolder = null, string fileName = null);

        /// <summary>
        /// Shows browse for save file dialog.  Please validate path before setting.
        /// </summary>
        string ShowSaveFileDialog(SaveFileDialogOptions options);


        /// <summary>
        /// Shows the "Service Connection Manager" dialog.
        /// </summary>
        /// <param name="owner">Dialog owner.</param>
        void ShowServiceConnectionManagerDialog(IWindow owner);

        /// <summary>
        /// Shows the "Properties" dialog for a service data-source.
        /// </summary>
        /// <param name="owner">Dialog owner.</param>
        void ShowServiceConnectionProperties(IServiceDataSource serviceDataSource = null, IWindow owner = null);

        /// <summary>
        /// Lists the sets to choose from; newSetOption also offers making a new set.
        /// </summary>
        string ShowSetSelectionDialog(IReadOnlyCollection<ICompositeSessionContainerController> sets, ICompositeSessionContainerController selectedSet, bool newSetOption, string message, string title = "");

        /// <summary>
        /// Show a Yes/No/Cancel message box with the given string as the body
        /// </summary>
        /// <returns>The DialogResult if user made a selection, DialogResult.CANCEL if they chose to cancel the dialog or quit</returns>
        DialogResult ShowYesNoCancelMessageBox(string message, IWindow owner = null);

        /// <summary>
        /// Show a Yes/No message box with the given string as the body
        /// </summary>
        /// <returns>The DialogResult if user made a selection, DialogResult.NO if they chose to cancel the dialog or quit</returns>
        DialogResult ShowYesNoMessageBox(string message, IWindow owner = null);

        /// <summary>
        /// Changes the message of a window opened with ShowManualMessageBox.
        /// </summary>
        void UpdateManualMessageContent(IWindow theWindow, string updatedMessage);
    }
}
