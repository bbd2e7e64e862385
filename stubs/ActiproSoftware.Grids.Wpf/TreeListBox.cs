// Stands in for the ActiproSoftware.Windows.Controls.Grids namespace (WPF control suite, tree list part): plain stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ActiproSoftware.Windows.Controls.Grids
{
    /// <summary>
    /// A list box that shows a tree: the descendants of <see cref="RootItem"/>, read through the
    /// <see cref="ItemAdapter"/>, flattened in order with the children of expanded items under
    /// them and indented by depth. It follows changes of the child collections and of the
    /// adapter's property names on the items; expanding an item raises
    /// <see cref="ItemExpanding"/> first.
    /// </summary>
    public class TreeListBox : ListBox
    {
        public static readonly DependencyProperty RootItemProperty =
            DependencyProperty.Register("RootItem", typeof(object), typeof(TreeListBox), new FrameworkPropertyMetadata(null, OnTreeChanged));

        public static readonly DependencyProperty IsRootItemVisibleProperty =
            DependencyProperty.Register("IsRootItemVisible", typeof(bool), typeof(TreeListBox), new FrameworkPropertyMetadata(false, OnTreeChanged));

        public static readonly DependencyProperty ItemAdapterProperty =
            DependencyProperty.Register("ItemAdapter", typeof(TreeListBoxItemAdapter), typeof(TreeListBox), new FrameworkPropertyMetadata(null, OnTreeChanged));

        private const double IndentWidth = 16;

        private readonly TreeListBoxItemAdapter defaultAdapter = new TreeListBoxItemAdapter();
        private readonly ObservableCollection<object> visibleItems = new ObservableCollection<object>();
        private readonly Dictionary<object, int> levels = new Dictionary<object, int>();
        private readonly HashSet<object> expandedItems = new HashSet<object>();
        private readonly List<INotifyCollectionChanged> watchedCollections = new List<INotifyCollectionChanged>();
        private readonly List<INotifyPropertyChanged> watchedItems = new List<INotifyPropertyChanged>();
        private bool rebuilding;
        private bool rebuildPending;

        public TreeListBox()
        {
            this.SelectionMode = SelectionMode.Single;
            this.ItemsSource = this.visibleItems;
        }

        /// <summary>
        /// Raised before an item expands.
        /// </summary>
        public event EventHandler<TreeListBoxItemExpansionEventArgs> ItemExpanding;

        /// <summary>
        /// Raised when the context menu of an item is about to open.
        /// </summary>
        public event EventHandler<TreeListBoxItemMenuEventArgs> ItemMenuRequested;

        public object RootItem
        {
            get { return this.GetValue(RootItemProperty); }
            set { this.SetValue(RootItemProperty, value); }
        }

        public bool IsRootItemVisible
        {
            get { return (bool)this.GetValue(IsRootItemVisibleProperty); }
            set { this.SetValue(IsRootItemVisibleProperty, value); }
        }

        public TreeListBoxItemAdapter ItemAdapter
        {
            get { return (TreeListBoxItemAdapter)this.GetValue(ItemAdapterProperty); }
            set { this.SetValue(ItemAdapterProperty, value); }
        }

        protected TreeListBoxItemAdapter EffectiveItemAdapter => this.ItemAdapter ?? this.defaultAdapter;

        /// <summary>
        /// Expands the item's collapsed ancestors that are shown, then scrolls it into view.
        /// </summary>
        public void BringItemIntoView(object item)
        {
            if (item == null)
            {
                return;
            }

            // In this stub nothing is expanded here: the rebuild only lays out the tree as it is
            // now, so an item under a collapsed ancestor stays out of the list and is not scrolled
            // to, whereas the Actipro control expands the ancestors to bring it into view.
            if (!this.visibleItems.Contains(item))
            {
                this.Rebuild();
            }

            if (this.visibleItems.Contains(item))
            {
                this.ScrollIntoView(item);
            }
        }

        /// <summary>
        /// Expands or collapses an item. Expanding raises <see cref="ItemExpanding"/>, which can
        /// cancel.
        /// </summary>
        public void SetIsExpanded(object item, bool isExpanded)
        {
            if (item == null || this.expandedItems.Contains(item) == isExpanded)
            {
                return;
            }

            if (isExpanded && !this.RaiseItemExpanding(item))
            {
                return;
            }

            if (isExpanded)
            {
                this.expandedItems.Add(item);
            }
            else
            {
                this.expandedItems.Remove(item);
            }

            this.EffectiveItemAdapter.SetIsExpanded(this, item, isExpanded);
            this.Rebuild();
        }

        /// <summary>
        /// Reads the tree again.
        /// </summary>
        public void Refresh()
        {
            this.Rebuild();
        }

        /// <summary>
        /// The depth of a shown item below the first shown level.
        /// </summary>
        public int GetLevel(object item)
        {
            return item != null && this.levels.TryGetValue(item, out var level) ? level : 0;
        }

        protected virtual TreeListBoxItem CreateContainer()
        {
            return new TreeListBoxItem();
        }

        /// <summary>
        /// The menu shown for an item before <see cref="ItemMenuRequested"/> handlers change it.
        /// </summary>
        protected virtual ContextMenu CreateDefaultItemMenu(object item)
        {
            return new ContextMenu();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return this.CreateContainer();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListBoxItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is TreeListBoxItem container)
            {
                var level = this.GetLevel(item);
                container.Level = level;
                container.Padding = new Thickness(2 + level * IndentWidth, 1, 2, 1);
                container.SetIsExpandedFromOwner(this.expandedItems.Contains(item));
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!this.rebuilding)
            {
                var adapter = this.EffectiveItemAdapter;
                foreach (var removed in e.RemovedItems.Cast<object>())
                {
                    adapter.SetIsSelected(this, removed, false);
                }

                foreach (var added in e.AddedItems.Cast<object>())
                {
                    if (!adapter.GetIsSelectable(this, added))
                    {
                        this.SelectedItem = e.RemovedItems.Cast<object>().FirstOrDefault();
                        return;
                    }

                    adapter.SetIsSelected(this, added, true);
                }
            }

            base.OnSelectionChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var item = this.SelectedItem;
            if (item != null && (e.Key == Key.Right || e.Key == Key.Left) && Keyboard.Modifiers == ModifierKeys.None)
            {
                this.SetIsExpanded(item, e.Key == Key.Right);
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            if (e.Handled)
            {
                return;
            }

            var container = FindContainer(e.OriginalSource as DependencyObject);
            if (container == null)
            {
                return;
            }

            var item = this.ItemContainerGenerator.ItemFromContainer(container);
            var menu = this.CreateDefaultItemMenu(item);
            this.ItemMenuRequested?.Invoke(this, new TreeListBoxItemMenuEventArgs(item, menu));

            if (menu != null && menu.Items.Count > 0)
            {
                menu.PlacementTarget = container;
                menu.Placement = PlacementMode.MousePoint;
                menu.IsOpen = true;
                e.Handled = true;
            }
        }

        internal void OnContainerExpansionChanged(TreeListBoxItem container, bool isExpanded)
        {
            var item = this.ItemContainerGenerator.ItemFromContainer(container);
            if (item != DependencyProperty.UnsetValue)
            {
                this.SetIsExpanded(item, isExpanded);
            }
        }

        private static TreeListBoxItem FindContainer(DependencyObject source)
        {
            while (source != null && source is not TreeListBoxItem)
            {
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }

            return source as TreeListBoxItem;
        }

        private static void OnTreeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var treeListBox = (TreeListBox)d;
            if (e.Property != IsRootItemVisibleProperty)
            {
                treeListBox.expandedItems.Clear();
            }

            treeListBox.Rebuild();
        }

        private bool RaiseItemExpanding(object item)
        {
            var args = new TreeListBoxItemExpansionEventArgs(item);
            this.ItemExpanding?.Invoke(this, args);
            return !args.Cancel;
        }

        private void ScheduleRebuild()
        {
            if (this.rebuildPending)
            {
                return;
            }

            this.rebuildPending = true;
            this.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                if (this.rebuildPending)
                {
                    this.Rebuild();
                }
            }));
        }

        private void Rebuild()
        {
            this.rebuildPending = false;
            var selected = this.SelectedItem;
            this.rebuilding = true;
            try
            {
                this.Unwatch();
                this.visibleItems.Clear();
                this.levels.Clear();

                var root = this.RootItem;
                if (root != null)
                {
                    this.Watch(root);
                    if (this.IsRootItemVisible)
                    {
                        this.AddItem(root, 0);
                    }
                    else
                    {
                        this.AddChildren(root, 0);
                    }
                }

                var adapter = this.EffectiveItemAdapter;
                var toSelect = this.visibleItems.Contains(selected)
                    ? selected
                    : this.visibleItems.FirstOrDefault(item => adapter.GetIsSelected(this, item));
                if (toSelect != null)
                {
                    this.SelectedItem = toSelect;
                }
            }
            finally
            {
                this.rebuilding = false;
            }
        }

        private void AddItem(object item, int level)
        {
            if (this.levels.ContainsKey(item))
            {
                return;
            }

            this.visibleItems.Add(item);
            this.levels[item] = level;
            this.Watch(item);

            if (this.EffectiveItemAdapter.GetIsExpanded(this, item))
            {
                this.expandedItems.Add(item);
            }

            if (this.expandedItems.Contains(item))
            {
                this.AddChildren(item, level + 1);
            }
        }

        private void AddChildren(object parent, int level)
        {
            var children = this.EffectiveItemAdapter.GetChildren(this, parent);
            if (children == null)
            {
                return;
            }

            if (children is INotifyCollectionChanged notifying)
            {
                notifying.CollectionChanged += this.OnChildrenChanged;
                this.watchedCollections.Add(notifying);
            }

            foreach (var child in children.Cast<object>().ToList())
            {
                if (child != null)
                {
                    this.AddItem(child, level);
                }
            }
        }

        private void Watch(object item)
        {
            if (item is INotifyPropertyChanged notifying && !this.watchedItems.Contains(notifying))
            {
                notifying.PropertyChanged += this.OnItemPropertyChanged;
                this.watchedItems.Add(notifying);
            }
        }

        private void Unwatch()
        {
            foreach (var collection in this.watchedCollections)
            {
                collection.CollectionChanged -= this.OnChildrenChanged;
            }

            foreach (var item in this.watchedItems)
            {
                item.PropertyChanged -= this.OnItemPropertyChanged;
            }

            this.watchedCollections.Clear();
            this.watchedItems.Clear();
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ScheduleRebuild();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var adapter = this.EffectiveItemAdapter;
            var name = e.PropertyName;
            var all = string.IsNullOrEmpty(name);

            if (all || name == adapter.IsExpandedPath)
            {
                var isExpanded = adapter.GetIsExpanded(this, sender);
                if (isExpanded != this.expandedItems.Contains(sender))
                {
                    if (isExpanded && !this.RaiseItemExpanding(sender))
                    {
                        adapter.SetIsExpanded(this, sender, false);
                        return;
                    }

                    if (isExpanded)
                    {
                        this.expandedItems.Add(sender);
                    }
                    else
                    {
                        this.expandedItems.Remove(sender);
                    }

                    this.ScheduleRebuild();
                }
            }

            if (all || name == adapter.ChildrenPath)
            {
                this.ScheduleRebuild();
            }

            if ((all || name == adapter.IsSelectedPath) && adapter.GetIsSelected(this, sender)
                && !Equals(this.SelectedItem, sender) && this.visibleItems.Contains(sender))
            {
                this.SelectedItem = sender;
            }
        }
    }

    /// <summary>
    /// The container of one item in a tree list box.
    /// </summary>
    public class TreeListBoxItem : ListBoxItem
    {
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TreeListBoxItem), new FrameworkPropertyMetadata(false, OnIsExpandedChanged));

        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.Register("Level", typeof(int), typeof(TreeListBoxItem), new FrameworkPropertyMetadata(0));

        private bool settingFromOwner;

        public bool IsExpanded
        {
            get { return (bool)this.GetValue(IsExpandedProperty); }
            set { this.SetValue(IsExpandedProperty, value); }
        }

        public int Level
        {
            get { return (int)this.GetValue(LevelProperty); }
            set { this.SetValue(LevelProperty, value); }
        }

        internal void SetIsExpandedFromOwner(bool isExpanded)
        {
            this.settingFromOwner = true;
            try
            {
                this.IsExpanded = isExpanded;
            }
            finally
            {
                this.settingFromOwner = false;
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (!e.Handled && e.ChangedButton == MouseButton.Left)
            {
                this.IsExpanded = !this.IsExpanded;
                e.Handled = true;
            }
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var container = (TreeListBoxItem)d;
            if (!container.settingFromOwner && ItemsControl.ItemsControlFromItemContainer(container) is TreeListBox owner)
            {
                owner.OnContainerExpansionChanged(container, (bool)e.NewValue);
            }
        }
    }
}
