/*
 * Backs a folder tree browser. A root node holds a "This PC" node and, optionally, a network node,
 * and each node's children are filled in when ExpandNode is called for it. The file system
 * provider is queried on a thread-pool task. The results are then turned into child nodes on the
 * background dispatcher scheduler, which clears and refills Children and clears IsLoading. An
 * initial path given to Initialise is walked one segment at a time through initialPathSegments and
 * initialPathIndex, which EnumerateDrives and PopulateFolderChildren share. Each pass that finds
 * the next segment expands that node. The class also creates and renames folders and offers a
 * Refresh context menu item.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    internal class FolderBrowserControlViewModel : ViewModelBase, IFolderBrowserControlViewModel
    {
        /// <summary>
        /// Passed to the provider as the limit on how many network machines are requested.
        /// </summary>
        private const Int32 MaxNetworkMachines = 50;

        private readonly IContextMenuManager contextMenuManager;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory;
        /// <summary>
        /// The initial path split on backslashes. For example, "C:\Data\Reports" gives ["C:",
        /// "Data", "Reports"].
        /// </summary>
        private String[] initialPathSegments;
        private IFolderTreeNodeViewModel networkRoot;
        private IFolderTreeNodeViewModel root;
        private IFolderTreeNodeViewModel selectedItem;
        private Boolean showNetworkMachines;
        private IFolderTreeNodeViewModel thisPcRoot;
        /// <summary>
        /// A value of -1 means no initial path walk is pending. A value of 0 means the next match
        /// is against drive names. Any higher value is the index of the next folder segment to
        /// match.
        /// </summary>
        private Int32 initialPathIndex = -1;
        /// <summary>
        /// Folder nodes created later take this as their IsEditable flag; drive, server and share
        /// nodes are always created non-editable.
        /// </summary>
        private Boolean isRenameEnabled = true;

        public FolderBrowserControlViewModel(
            ILogger logger,
            IDispatcherSchedulerProvider schedulerProvider,
            IFileSystemProvider fileSystemProvider,
            IContextMenuManager contextMenuManager,
            IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory)
        {
            this.logger = logger;
            this.schedulerProvider = schedulerProvider;
            this.fileSystemProvider = fileSystemProvider;
            this.contextMenuManager = contextMenuManager;
            this.folderTreeNodeViewModelFactory = folderTreeNodeViewModelFactory;

            // The command can always execute, and running it re-expands the selected node.
            RefreshNodeCommand = new DelegateCommand(RefreshNodeCommandExecuted,
                                                     RefreshNodeCommandCanExecute);

            // This must exist before InitializeContextMenu runs, because that method adds the
            // Refresh item to it.
            ContextMenuItems = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();

            // ShowNetworkMachines is still false here, so the first tree has only the This PC
            // node.
            InitializeTree();
            InitializeContextMenu();
        }

        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; }

        public Boolean IsRenameEnabled
        {
            get
            {
                return this.isRenameEnabled;
            }
            set
            {
                // A change affects only nodes created afterwards; existing nodes keep the
                // IsEditable value they were given.
                if (value == this.isRenameEnabled)
                {
                    return;
                }

                this.isRenameEnabled = value;
                NotifyPropertyChanged();
            }
        }

        public IFolderTreeNodeViewModel NetworkRoot
        {
            get
            {
                return this.networkRoot;
            }
            set
            {
                if (Equals(value, this.networkRoot))
                {
                    return;
                }
                this.networkRoot = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The command is private, so it is reachable only through the Refresh context menu item.
        /// </summary>
        private ICommand RefreshNodeCommand { get; }

        public IFolderTreeNodeViewModel Root
        {
            get
            {
                return this.root;
            }
            set
            {
                if (Equals(value, this.root))
                {
                    return;
                }
                this.root = value;
                NotifyPropertyChanged();
            }
        }

        public IFolderTreeNodeViewModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                if (this.selectedItem == value)
                {
                    return;
                }
                this.selectedItem = value;
                NotifyPropertyChanged();
            }
        }

        public Boolean ShowNetworkMachines
        {
            get
            {
                return this.showNetworkMachines;
            }
            set
            {
                if (value == this.showNetworkMachines)
                {
                    return;
                }

                this.showNetworkMachines = value;
                NotifyPropertyChanged();
                // This rebuilds the whole tree. A new Root and a new This PC node replace the old
                // ones, dropping all loaded children and expansion state. Turning the setting on
                // also starts a network enumeration.
                InitializeTree();
            }
        }

        public IFolderTreeNodeViewModel ThisPcRoot
        {
            get
            {
                return this.thisPcRoot;
            }
            set
            {
                if (Equals(value, this.thisPcRoot))
                {
                    return;
                }
                this.thisPcRoot = value;
                NotifyPropertyChanged();
            }
        }

        public void CreateNewFolder()
        {
            if (this.SelectedItem == null)
            {
                return;
            }

            try
            {
                // The new folder is always named with the NewFolderTitle resource and placed under
                // the selected folder's path.
                var newFolderPath = this.fileSystemProvider.CombinePaths(this.SelectedItem.Path,
                                                PresentationResources.NewFolderTitle);
                this.fileSystemProvider.CreateFolder(newFolderPath);

                var newNode = this.folderTreeNodeViewModelFactory.Create(PresentationResources.NewFolderTitle,
                                                                                            newFolderPath,
                                                                                            this.IsRenameEnabled);

                // The node is appended directly rather than reloaded, so it sits after the sorted
                // siblings until the parent is enumerated again.
                this.SelectedItem.Children.Add(newNode);
                this.SelectedItem.IsExpanded = true;

                // Firing rename of the new folder. First, clear the selected item.
                this.SelectedItem.IsSelected = false;
                // Selection moves to the new node, and IsEditing puts it into name editing
                // straight away.
                this.SelectedItem = newNode;
                this.SelectedItem.IsSelected = true;
                this.SelectedItem.IsEditing = true;
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so the caller gets no signal. A node already added
                // before the failure stays in the tree.
                this.logger.Error("Error creating new folder.", ex);
            }
        }

        public Task EnumerateDrives(IFolderTreeNodeViewModel viewModel)
        {
            // The drive list is read on a thread-pool thread. If the read fails, logicalDrives
            // stays null, and the node is still cleared and its loading state reset, leaving it
            // with no children.
            return Task.Run(() =>
            {
                IEnumerable<IDriveInfoAdapter> logicalDrives = null;
                try
                {
                    logicalDrives = this.fileSystemProvider.GetDrives();
                }
                catch (Exception ex)
                {
                    this.logger.Warning("Error enumerating logical drives", ex);
                }

                // Schedule does not block, so the returned task can finish before the drive nodes
                // are added. EnumerateFolders, by contrast, waits for the dispatcher.
                Scheduler.Schedule(
                    this.schedulerProvider.BackgroundDispatcher,
                    () =>
                    {
                        IFolderTreeNodeViewModel nodeToExpand = null;

                        viewModel.Children.Clear();

                        if (logicalDrives != null)
                        {
                            foreach (var drive in logicalDrives.OrderBy(s => s.Name))
                            {
                                // The label combines volume label and drive name, so a volume
                                // "System" on "C:\" shows as "System (C:\)". Drive nodes are never
                                // editable.
                                var driveViewModel = this.folderTreeNodeViewModelFactory.Create($"{drive.VolumeLabel} ({drive.Name})", drive.RootDirectory.Path, false, FolderType.Drive);
                                viewModel.Children.Add(driveViewModel);

                                // Backslashes are trimmed so that the drive name "C:\" matches the
                                // first segment "C:". This check runs only while the walk is at
                                // the drive level.
                                if (this.initialPathIndex == 0 && this.initialPathSegments[0] == drive.Name.Trim('\\'))
                                {
                                    nodeToExpand = driveViewModel;
                                    // For "C:\Data", the two segments move the index to 1. For
                                    // "C:" alone, the index becomes -1 and the walk ends at the
                                    // drive.
                                    initialPathIndex = this.initialPathSegments.Length > 1 ? 1 : -1;
                                }
                            }
                        }

                        viewModel.IsLoading = false;
                        
                        if (nodeToExpand != null)
                        {
                            // Expanding the matched drive is the walk's only step here. Its
                            // folders load, and the next segment is matched, when ExpandNode is
                            // called for it.
                            nodeToExpand.IsExpanded = true;
                        }
                    });
            });
        }

        /// <summary>
        /// The returned task finishes only after the dispatcher has added the children, because of
        /// the wait below. On an error, GetChildFolders returns null and the method returns early,
        /// leaving the children as they were and clearing IsLoading on the dispatcher.
        /// </summary>
        public Task EnumerateFolders(IFolderTreeNodeViewModel viewModel)
        {
            return Task.Run(() =>
            {
                // On a failed read this returns null, not an empty sequence.
                var childFolders = GetChildFolders(viewModel.Path);
                if (childFolders == null)
                {
                    Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
                    {
                        viewModel.IsLoading = false;
                    });
                    return;
                }
                // OrderBy is deferred, so the sort actually runs when PopulateFolderChildren
                // iterates the result on the dispatcher.
                childFolders = childFolders.OrderBy(s => s.Name);

                // The event keeps this worker blocked until the dispatcher has run
                // PopulateFolderChildren and signalled.
                var autoResetEvent = new AutoResetEvent(false);

                Scheduler.Schedule(
                    this.schedulerProvider.BackgroundDispatcher,
                    () =>
                    {
                        PopulateFolderChildren(viewModel, childFolders);
                        autoResetEvent.Set();
                    });

                autoResetEvent.WaitOne();
            });
        }

        public Task EnumerateNetworkMachines(IFolderTreeNodeViewModel viewModel)
        {
            return Task.Run(() =>
            {
                // The provider is asked for at most MaxNetworkMachines machines, and null means
                // the call failed.
                var networkMachines = GetNetworkMachines();
                if (networkMachines == null)
                {
                    Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
                    {
                        viewModel.IsLoading = false;
                    });
                    return;
                }
                // As with folders, the sort is deferred until the dispatcher populates the node.
                networkMachines = networkMachines.OrderBy(s => s.Name);

                var autoResetEvent = new AutoResetEvent(false);

                Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
                {
                    PopulateNetworkChildren(viewModel, networkMachines);
                    autoResetEvent.Set();
                });

                autoResetEvent.WaitOne();
            });
        }

        /// <summary>
        /// Same pattern as EnumerateFolders, for the shares of a server node. On failure only
        /// IsLoading is cleared on the dispatcher.
        /// </summary>
        public Task EnumerateShares(IFolderTreeNodeViewModel viewModel)
        {
            return Task.Run(() =>
            {
                // Failures here are logged at Debug level rather than Warning.
                var directories = GetShares(viewModel);

                if (directories != null)
                {
                    directories = directories.OrderBy(s => s.Name);

                    var autoResetEvent = new AutoResetEvent(false);

                    Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
                    {
                        PopulateShareChildren(viewModel, directories);

                        autoResetEvent.Set();
                    });

                    autoResetEvent.WaitOne();
                }
                else
                {
                    Scheduler.Schedule(this.schedulerProvider.BackgroundDispatcher, () =>
                    {
                        viewModel.IsLoading = false;
                    });
                }
            });
        }

        public Task ExpandNode(IFolderTreeNodeViewModel treeNodeViewModel)
        {
            // IsLoading is set on the calling thread before any work starts. Every enumeration
            // path later clears it on the dispatcher, including on failure.
            treeNodeViewModel.IsLoading = true;

            // The two root nodes are matched by reference first. Then Server nodes go to share
            // enumeration, and every other node, drives included, goes to folder enumeration using
            // its Path.
            if (treeNodeViewModel == ThisPcRoot)
            {
                return EnumerateDrives(treeNodeViewModel);
            }
            if (treeNodeViewModel == NetworkRoot)
            {
                return EnumerateNetworkMachines(treeNodeViewModel);
            }
            if (treeNodeViewModel.FolderType == FolderType.Server)
            {
                return EnumerateShares(treeNodeViewModel);
            }
            return EnumerateFolders(treeNodeViewModel);
        }

        public void Initialise(String initialPath)
        {
            // A null or empty path leaves any earlier walk state unchanged.
            if (String.IsNullOrEmpty(initialPath))
            {
                return;
            }
            // The walk starts at index 0, so it takes effect only if the This PC node is expanded
            // after this call.
            this.initialPathSegments = initialPath.Split('\\');
            this.initialPathIndex = 0;
        }

        public Boolean RenameFolder(String oldPath, String newName, out String newPath)
        {
            // NB: We don't want to use current culture because this might have a Turkish resource which
            // wouldn't handle upper/lower case conversions properly (i/I, etc.)

            var folder = this.fileSystemProvider.GetDirectoryName(oldPath);
            // newPath is assigned before any check, so it holds the combined path on both success
            // paths.
            newPath = this.fileSystemProvider.CombinePaths(folder, newName);

            // Paths equal apart from case count as success without calling RenameFolder. For
            // example, renaming "C:\Data\report" to "Report" returns true at once, and so does
            // renaming a folder to its current name.
            if (CultureInfo.InvariantCulture.CompareInfo.Compare(oldPath, newPath, CompareOptions.IgnoreCase) == 0)
            {
                // Folder may already exist but we are just changing the case of the name.
                return true;
            }

            try
            {
                this.fileSystemProvider.RenameFolder(oldPath, newPath);
                return true;
            }
            catch (Exception ex)
            {
                this.logger.Error("Error renaming folder", ex);
                // On failure the caller receives an empty path together with false.
                newPath = String.Empty;
                return false;
            }
        }

        public IEnumerable<IDirectoryInfoAdapter> GetChildFolders(String path)
        {
            try
            {
                // Errors are caught here so callers get null instead of an exception, which they
                // treat as "clear the loading state only".
                return this.fileSystemProvider.GetDirectories(path, false, false);
            }
            catch (Exception ex)
            {
                this.logger.Warning("Error enumerating folders", ex);
            }
            return null;
        }

        private IEnumerable<INetworkMachineInfoAdapter> GetNetworkMachines()
        {
            try
            {
                return this.fileSystemProvider.GetNetworkMachines(MaxNetworkMachines);
            }
            catch (Exception ex)
            {
                this.logger.Warning("Error enumerating network machines", ex);
            }
            return null;
        }

        private IEnumerable<IDirectoryInfoAdapter> GetShares(IFolderTreeNodeViewModel viewModel)
        {
            try
            {
                return this.fileSystemProvider.GetShares(viewModel.Path);
            }
            catch (Exception ex)
            {
                this.logger.Debug("Error enumerating shares at " + viewModel.Path, ex);
            }
            return null;
        }

        private void InitializeContextMenu()
        {
            // The false flag is passed through unchanged, and the item runs RefreshNodeCommand.
            var menu = this.contextMenuManager.CreateMenuItem(
                    "Refresh",
                    false,
                    this.RefreshNodeCommand);

            ContextMenuItems.Add(menu);
        }

        private void InitializeTree()
        {
            // The root has no name or path and is created already expanded.
            this.Root = this.folderTreeNodeViewModelFactory.Create(true);
            this.ThisPcRoot = this.folderTreeNodeViewModelFactory.Create(PresentationResources.ThisPcRootTitle, FolderType.LocalMachine);
            this.Root.Children.Add(this.ThisPcRoot);

            if (this.ShowNetworkMachines)
            {
                this.NetworkRoot = this.folderTreeNodeViewModelFactory.Create(PresentationResources.NetworkRootTitle, FolderType.Network);
                // This is not awaited. The machines arrive later on the dispatcher, and unlike in
                // ExpandNode, IsLoading is not set to true first.
                this.EnumerateNetworkMachines(this.NetworkRoot);
                this.Root.Children.Add(this.NetworkRoot);
            }
            else
            {
                this.NetworkRoot = null;
            }
        }

        private void PopulateFolderChildren(IFolderTreeNodeViewModel viewModel, IEnumerable<IDirectoryInfoAdapter> childFolders)
        {
            IFolderTreeNodeViewModel nodeToExpand = null;

            // The children are cleared first, so a refresh replaces the list instead of appending
            // to it.
            viewModel.Children.Clear();
            if (childFolders != null)
            {
                foreach (var childFolder in childFolders)
                {
                    // The display name comes from GetFileNameWithExtension applied to the folder's
                    // Name, and the node is editable only if renaming is enabled.
                    var folderViewModel = this.folderTreeNodeViewModelFactory.Create(this.fileSystemProvider.GetFileNameWithExtension(childFolder.Name),
                        childFolder.Path,
                        this.isRenameEnabled);
                    viewModel.Children.Add(folderViewModel);

                    // The check does not look at which node is being populated. Any folder list
                    // loaded while the walk is pending is compared, case-sensitively, with the
                    // current segment. For example, with ["C:", "Data", "Reports"] at index 1,
                    // "Data" moves the index to 2; "Reports" then moves it to 3, which ends the
                    // walk.
                    if (this.initialPathIndex > 0 && this.initialPathSegments[this.initialPathIndex] == folderViewModel.Name)
                    {
                        nodeToExpand = folderViewModel;
                        this.initialPathIndex++;
                        if (this.initialPathIndex >= this.initialPathSegments.Length)
                        {
                            this.initialPathIndex = -1;
                        }
                    }
                }
            }

            // Loading is marked finished before the matched child is expanded.
            viewModel.IsLoading = false;

            if (nodeToExpand != null)
            {
                nodeToExpand.IsExpanded = true;
            }
        }

        /// <summary>
        /// Like the other populate methods, this one clears the existing children first.
        /// </summary>
        private void PopulateNetworkChildren(IFolderTreeNodeViewModel viewModel, IEnumerable<INetworkMachineInfoAdapter> networkMachines)
        {
            viewModel.Children.Clear();
            if (networkMachines != null)
            {
                foreach (var networkMachine in networkMachines)
                {
                    // Machines become Server nodes, so expanding one leads ExpandNode to
                    // EnumerateShares.
                    var networkMachineViewModel = this.folderTreeNodeViewModelFactory.Create(networkMachine.Name,
                                                                                                                networkMachine.RootDirectory.Path,
                                                                                                                isEditable: false,
                                                                                                                folderType: FolderType.Server);
                    viewModel.Children.Add(networkMachineViewModel);
                }
            }

            viewModel.IsLoading = false;
        }

        private void PopulateShareChildren(IFolderTreeNodeViewModel viewModel, IEnumerable<IDirectoryInfoAdapter> directories)
        {
            viewModel.Children.Clear();
            if (directories != null)
            {
                foreach (var directory in directories)
                {
                    // Share nodes are never editable, whatever IsRenameEnabled says.
                    var folderViewModel = this.folderTreeNodeViewModelFactory.Create(directory.Name, directory.Path, false);
                    viewModel.Children.Add(folderViewModel);
                }
            }

            viewModel.IsLoading = false;
        }

        private bool RefreshNodeCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// A refresh re-runs the selected node's enumeration, which clears and reloads its
        /// children.
        /// </summary>
        private async void RefreshNodeCommandExecuted()
        {
            if (this.SelectedItem == null)
            {
                return;
            }

            await this.ExpandNode(this.SelectedItem);
        }
    }
}
