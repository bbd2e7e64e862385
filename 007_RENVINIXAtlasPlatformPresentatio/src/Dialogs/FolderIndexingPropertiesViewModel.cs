/*
 * View model for a dialog that either adds a new watched folder or edits an existing one. The
 * caller first runs one of the Initialise overloads. The path overload clears the stored data
 * source, so OK registers a new folder through WatchFolder. The data-source overload keeps the
 * source, so OK sends the edited values to UpdateFolder instead. A failing call shows an error and
 * leaves the dialog open, a successful one closes it with an Ok result, and choosing a folder also
 * fills a blank friendly name.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;

using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  internal sealed class FolderIndexingPropertiesViewModel : MessageDialogViewModelBase, IFolderIndexingPropertiesViewModel
  {
    private readonly IDialogProvider dialogProvider;
    private readonly IFileSessionWatcherService fileSessionWatcherService;
    private string friendlyName;
    /// <summary>
    /// Non-null only after the data-source Initialise overload, and it decides between updating and
    /// adding a watch when OK runs.
    /// </summary>
    private IFolderDataSource originalDataSource;
    private string path;

    private bool processAssociates;

    private bool processSubfolders;

    public FolderIndexingPropertiesViewModel(IDialogProvider dialogProvider, IFileSessionWatcherService fileSessionWatcherService)
    {
      this.dialogProvider = dialogProvider;
      this.fileSessionWatcherService = fileSessionWatcherService;

      this.OkButtonCommand = new DelegateCommand<IWindow>(this.ExecuteOkButtonCommand);
      this.SelectFolderCommand = new DelegateCommand<IWindow>(this.ExecuteSelectFolderCommand);
    }

    public string FriendlyName
    {
      get
      {
        return this.friendlyName;
      }
      set
      {
        this.SetProperty(ref this.friendlyName, value, nameof(this.FriendlyName));
      }
    }

    public ICommand OkButtonCommand { get; }

    public string Path
    {
      get
      {
        return this.path;
      }
      set
      {
        this.SetProperty(ref this.path, value, nameof(this.Path));
      }
    }

    public bool ProcessAssociates
    {
      get
      {
        return this.processAssociates;
      }
      set
      {
        this.SetProperty(ref this.processAssociates, value, nameof(this.ProcessAssociates));
      }
    }

    public bool ProcessSubfolders
    {
      get
      {
        return this.processSubfolders;
      }
      set
      {
        this.SetProperty(ref this.processSubfolders, value, nameof(this.ProcessSubfolders));
      }
    }

    public ICommand SelectFolderCommand { get; }

    public void Initialise(string defaultPath = null)
    {
      // Clearing it matters when the instance is reused after editing an existing folder;
      // otherwise OK would update that earlier folder.
      this.originalDataSource = null;
      this.FriendlyName = defaultPath;
      this.Path = defaultPath;
      this.ProcessAssociates = false;
      this.ProcessSubfolders = false;
    }

    public void Initialise(IFolderDataSource dataSource)
    {
      this.originalDataSource = dataSource;
      this.FriendlyName = dataSource.FriendlyName;
      this.Path = dataSource.Path;
      this.ProcessAssociates = dataSource.ProcessAssociates;
      this.ProcessSubfolders = dataSource.ProcessSubfolders;
    }

    private void ExecuteOkButtonCommand(IWindow window)
    {
      if (this.originalDataSource != null)
      {
        string message;
        // The service reports why the update failed through message, which is shown as is while
        // the dialog stays open for correction.
        if (!this.fileSessionWatcherService.UpdateFolder(this.originalDataSource, this.friendlyName, this.Path, this.ProcessAssociates,
          this.ProcessSubfolders, out message))
        {
          this.dialogProvider.ShowErrorMessageBox(message);
          return;
        }
      }
      else
      {
        // WatchFolder gives no reason, so the error text is built from a resource string and the
        // path.
        if (!this.fileSessionWatcherService.WatchFolder(this.FriendlyName, this.Path, this.ProcessAssociates, this.ProcessSubfolders))
        {
          this.dialogProvider.ShowErrorMessageBox(PresentationResources.FolderCannotBeIndexed + ": " + this.Path);
          return;
        }
      }

      this.CloseWithResult(window, DialogResult.Ok);
    }

    private void ExecuteSelectFolderCommand(IWindow window)
    {
      var path = this.dialogProvider.ShowFolderBrowserDialog(this.Path, PresentationResources.SelectPathTitle, window, true);
      // A null or empty result leaves Path and FriendlyName unchanged.
      if (!string.IsNullOrEmpty(path))
      {
        this.Path = path;
        // The friendly name takes the chosen path only when it is blank, so a name the user typed
        // is kept; a blank name with the chosen path C:\Data becomes C:\Data.
        if (string.IsNullOrWhiteSpace(this.FriendlyName))
          this.FriendlyName = path;
      }
    }
  }
}
