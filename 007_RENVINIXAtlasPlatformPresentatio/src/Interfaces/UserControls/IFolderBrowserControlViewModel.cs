/*
 * View model for a folder tree browser with three roots (Root, This PC and network), a selected
 * node, context menu items, and switches for renaming and showing network machines. ExpandNode and
 * the Enumerate calls return Tasks that fill a given node with drives, folders, network machines
 * or shares. Initialise takes the starting path, and CreateNewFolder runs synchronously.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls
{
    public interface IFolderBrowserControlViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        DeferredNotificationObservableCollection<Api.Presentation.Menu.IContextMenuItemViewModel> ContextMenuItems { get; }
        bool IsRenameEnabled { get; set; }
        IFolderTreeNodeViewModel NetworkRoot { get; set; }
        IFolderTreeNodeViewModel Root { get; set; }
        IFolderTreeNodeViewModel SelectedItem { get; set; }
        bool ShowNetworkMachines { get; set; }
        IFolderTreeNodeViewModel ThisPcRoot { get; set; }

        void CreateNewFolder();
        Task EnumerateDrives(IFolderTreeNodeViewModel viewModel);
        Task EnumerateFolders(IFolderTreeNodeViewModel viewModel);
        Task EnumerateNetworkMachines(IFolderTreeNodeViewModel viewModel);
        Task EnumerateShares(IFolderTreeNodeViewModel viewModel);
        Task ExpandNode(IFolderTreeNodeViewModel treeNodeViewModel);
        void Initialise(string initialPath);
        /// <summary>
        /// Reports success as a bool and hands back the new path through the out parameter, which
        /// C# requires to be assigned on every normal return.
        /// </summary>
        bool RenameFolder(string oldPath, string newName, out string newPath);
    }
}
