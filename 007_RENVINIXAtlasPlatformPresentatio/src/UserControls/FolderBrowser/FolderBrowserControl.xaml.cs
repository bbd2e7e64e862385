/*
 * Code-behind for a folder tree that shows the view model's Root in a TreeListBox, loads children
 * when an empty node is expanded, and supports in-place renaming. Clicking the text of an already
 * selected node, or pressing F2, sets SelectedItem.IsEditing. The editor text box then becomes
 * visible, takes focus and records oldText. Enter or losing focus commits through
 * ViewModel.RenameFolder, and Escape restores oldText. Any selection change ends edit mode. The
 * oldText field is the state shared between the visibility handler and the commit and cancel
 * paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Grids;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser
{
    /// <summary>
    /// Interaction logic for FolderBrowserControl.xaml
    /// </summary>
    internal partial class FolderBrowserControl : UserControl, Interfaces.UserControls.IFolderBrowserControl
    {
        /// <summary>
        /// Holds the text captured when the editor appears. Escape restores it, and RenameFolder
        /// compares against it to skip unchanged names.
        /// </summary>
        private string oldText;

        public FolderBrowserControl()
        {
            InitializeComponent();
            DataContextChanged += HandleDataContextChanged;
        }

        #region Private Properties

        /// <summary>
        /// This is null whenever DataContext is not an IFolderBrowserControlViewModel.
        /// </summary>
        private Interfaces.UserControls.IFolderBrowserControlViewModel ViewModel => DataContext as Interfaces.UserControls.IFolderBrowserControlViewModel;

        #endregion

        #region Private Methods

        private void EditableTextBoxHeaderKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Enter:
                    // The rename runs before edit mode is cleared, while the editor still holds
                    // the typed text.
                    RenameFolder(sender as TextBox);
                    SetEditMode(false);
                    e.Handled = true;
                    break;

                case System.Windows.Input.Key.Escape:
                    (sender as TextBox).Text = oldText;
                    SetEditMode(false);
                    e.Handled = true;
                    break;
            }
        }

        private void EditableTextBoxHeaderLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus commits like Enter, but only while renaming is enabled.
            if (ViewModel == null || !ViewModel.IsRenameEnabled)
                return;

            TextBox textBox = (TextBox)sender;
            RenameFolder(textBox);
            SetEditMode(false);
        }

        private void EditableTextBoxHeaderIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            // IsVisible also changes when the editor hides, and only the transition to visible is
            // handled here.
            if (!textBox.IsVisible)
                return;

            textBox.Focus();
            textBox.SelectAll();
            // The snapshot is taken as the editor opens, so Escape and the unchanged-name check
            // refer to the name before editing.
            oldText = textBox.Text;
        }

        private static TreeListBoxItem FindTreeItem(DependencyObject source)
        {
            // Walks up the visual tree from the clicked element to its containing TreeListBoxItem,
            // and returns null if no ancestor is one.
            while (source != null)
            {
                if (source is TreeListBoxItem)
                    break;
                source = VisualTreeHelper.GetParent(source);
            }

            return source as TreeListBoxItem;
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler removes itself, so this wiring runs only for the first DataContext
            // change.
            DataContextChanged -= HandleDataContextChanged;

            Interfaces.UserControls.IFolderBrowserControlViewModel oldModel = (Interfaces.UserControls.IFolderBrowserControlViewModel)e.OldValue;

            if (oldModel != null)
            {
                oldModel.PropertyChanged -= HandleViewModelPropertyChanged;
            }
            // From here on, Root and SelectedItem changes reach HandleViewModelPropertyChanged.
            ViewModel.PropertyChanged += HandleViewModelPropertyChanged;

            TreeListBox.RootItem = ViewModel.Root;
        }

        private void HandleViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Interfaces.UserControls.IFolderBrowserControlViewModel.Root))
            {
                TreeListBox.RootItem = ViewModel.Root;
            }
            else if (e.PropertyName == nameof(Interfaces.UserControls.IFolderBrowserControlViewModel.SelectedItem))
            {
                if (TreeListBox.SelectedItem == null)
                    return;

                // The call is queued at Background priority, so it runs after pending
                // higher-priority dispatcher work such as layout for the new selection.
                Dispatcher.BeginInvoke(() => TreeListBox.BringItemIntoView(TreeListBox.SelectedItem), DispatcherPriority.Background);
            }
        }

        private async void OnTreeListBoxItemExpanding(object sender, TreeListBoxItemExpansionEventArgs e)
        {
            FolderTreeNodeViewModel node = (FolderTreeNodeViewModel)e.Item;

            // A node that already has children is not reloaded, and only an empty node triggers
            // ExpandNode.
            if (node.Children.Count > 0)
                return;

            await ViewModel.ExpandNode(node);
        }

        private void RenameFolder(TextBox textBox)
        {
            string newText = textBox.Text;

            // The rename is skipped when no original text was captured or the text is unchanged.
            if (string.IsNullOrEmpty(oldText) || oldText == newText)
                return;

            // Only on success are the node's Name and Path updated. oldText moves to the new name,
            // so the lost-focus commit that may follow Enter sees no change and does not rename
            // again.
            if (ViewModel.RenameFolder(ViewModel.SelectedItem.Path, newText, out var newPath))
            {
                ViewModel.SelectedItem.Name = newText;
                ViewModel.SelectedItem.Path = newPath;
                oldText = newText;
            }
        }

        private void SetEditMode(bool isEditing)
        {
            // Edit mode is toggled only for a selected node that is editable.
            if (ViewModel.SelectedItem == null || !ViewModel.SelectedItem.IsEditable)
                return;

            ViewModel.SelectedItem.IsEditing = isEditing;
        }

        private void TextBlockPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click expands the selected node instead of starting a rename.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2 && ViewModel.SelectedItem != null)
            {
                // Just expand the tree node, bypass the editable behavior
                ViewModel.SelectedItem.IsExpanded = true;
                e.Handled = true;
                return;
            }

            if (ViewModel == null || !ViewModel.IsRenameEnabled)
                return;

            TreeListBoxItem treeItem = FindTreeItem(e.OriginalSource as DependencyObject);

            // A click on an unselected item just selects it, and only a click on the already
            // selected item starts editing.
            if (!treeItem.IsSelected)
                return;

            SetEditMode(true);
            e.Handled = true;
        }

        private void TreeListBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (ViewModel == null)
                return;

            switch (e.Key)
            {
                case Key.F2:
                    // F2 starts a rename only when renaming is enabled.
                    if (ViewModel.IsRenameEnabled)
                        SetEditMode(true);
                    break;
            }
        }

        private void TreeListBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            // SetEditMode acts on whichever node the view model reports as SelectedItem when this
            // event fires.
            SetEditMode(false);
        }

        #endregion
    }
}
