using System.Collections.ObjectModel;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    /// <summary>
    /// Lists the indexed folders, with commands to add, edit, remove and recheck them.
    /// </summary>
    internal interface IFolderIndexingDialogViewModel : IMessageDialogViewModel
    {
        ICommand AddButtonCommand { get; }
        ObservableCollection<IIndexedFolderViewModel> IndexedFolders { get; }
        ICommand PropertiesButtonCommand { get; }
        ICommand RefreshButtonCommand { get; }
        ICommand RemoveButtonCommand { get; }
        IIndexedFolderViewModel SelectedFolder { get; set; }
    }
}
