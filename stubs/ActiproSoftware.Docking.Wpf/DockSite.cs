// Stands in for the ActiproSoftware.Windows.Controls.Docking namespace (WPF control suite, docking part): plain stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// The root of a dock layout. Its child holds the docking windows; windows close through it,
    /// and it builds their context menus. Dock sites can be linked to one another.
    /// </summary>
    public class DockSite : Decorator, IDockTarget
    {
        public static readonly DependencyProperty ToolWindowsTitleBarContextContentAlignmentProperty =
            DependencyProperty.Register("ToolWindowsTitleBarContextContentAlignment", typeof(ContextContentAlignment), typeof(DockSite),
                new FrameworkPropertyMetadata(ContextContentAlignment.Right));

        private readonly List<DockSite> linkedDockSites = new List<DockSite>();

        public DockSite()
        {
            this.CloseAllDocumentsCommand = new CloseAllDocumentsCommandImpl(this);
        }

        public event EventHandler<DockingWindowsEventArgs> WindowsClosing;

        public event EventHandler<DockingWindowsEventArgs> WindowsClosed;

        public event EventHandler<DockingWindowsDragOverEventArgs> WindowsDragOver;

        public event EventHandler<DockingMenuEventArgs> MenuOpening;

        public ContextContentAlignment ToolWindowsTitleBarContextContentAlignment
        {
            get { return (ContextContentAlignment)this.GetValue(ToolWindowsTitleBarContextContentAlignmentProperty); }
            set { this.SetValue(ToolWindowsTitleBarContextContentAlignmentProperty, value); }
        }

        /// <summary>
        /// Closes every document window of this site.
        /// </summary>
        public ICommand CloseAllDocumentsCommand { get; }

        DockSite IDockTarget.DockSite => this;

        /// <summary>
        /// The dock sites linked to this one.
        /// </summary>
        public IList<DockSite> LinkedDockSites => this.linkedDockSites.AsReadOnly();

        /// <summary>
        /// The docking windows in this site's tree, not counting those of nested dock sites.
        /// </summary>
        public IEnumerable<DockingWindow> Windows => FindWindows(this.Child);

        /// <summary>
        /// The document windows in this site's tree.
        /// </summary>
        public IEnumerable<DocumentWindow> DocumentWindows => this.Windows.OfType<DocumentWindow>();

        /// <summary>
        /// Links another dock site to this one, both ways. Linking a site twice does nothing.
        /// </summary>
        public void LinkDockSite(DockSite dockSite)
        {
            if (dockSite == null)
            {
                throw new ArgumentNullException(nameof(dockSite));
            }

            if (dockSite == this || this.linkedDockSites.Contains(dockSite))
            {
                return;
            }

            this.linkedDockSites.Add(dockSite);
            dockSite.LinkDockSite(this);
        }

        /// <summary>
        /// Unlinks a linked dock site, both ways; a site that is not linked is refused.
        /// </summary>
        public void UnlinkDockSite(DockSite dockSite)
        {
            if (dockSite == null)
            {
                throw new ArgumentNullException(nameof(dockSite));
            }

            if (!this.linkedDockSites.Remove(dockSite))
            {
                throw new InvalidOperationException("The dock site is not linked to this dock site.");
            }

            if (dockSite.linkedDockSites.Contains(this))
            {
                dockSite.UnlinkDockSite(this);
            }
        }

        /// <summary>
        /// Closes the windows: <see cref="OnWindowsClosing"/> first, then, unless cancelled, takes
        /// them out of the layout and calls <see cref="OnWindowsClosed"/>.
        /// </summary>
        public void CloseWindows(IEnumerable<DockingWindow> windows)
        {
            var list = windows?.Where(window => window != null).Distinct().ToList() ?? new List<DockingWindow>();
            if (list.Count == 0)
            {
                return;
            }

            // Closing goes ahead only once the base OnWindowsClosing has passed it.
            var closingArgs = new DockingWindowsEventArgs(list) { Cancel = true };
            this.OnWindowsClosing(closingArgs);
            if (closingArgs.Cancel)
            {
                return;
            }

            foreach (var window in list)
            {
                RemoveFromParent(window);
            }

            this.OnWindowsClosed(new DockingWindowsEventArgs(list));
        }

        /// <summary>
        /// Raises <see cref="WindowsDragOver"/> for windows dragged over a target of this site.
        /// </summary>
        public void RaiseWindowsDragOver(DockingWindowsDragOverEventArgs eventArgs)
        {
            this.OnWindowsDragOver(eventArgs);
        }

        /// <summary>
        /// Lets the windows close and raises <see cref="WindowsClosing"/>, whose handlers can
        /// cancel. An override that does not call this keeps the windows open.
        /// </summary>
        protected virtual void OnWindowsClosing(DockingWindowsEventArgs eventArgs)
        {
            eventArgs.Cancel = false;
            this.WindowsClosing?.Invoke(this, eventArgs);
        }

        protected virtual void OnWindowsClosed(DockingWindowsEventArgs eventArgs)
        {
            this.WindowsClosed?.Invoke(this, eventArgs);
        }

        protected virtual void OnWindowsDragOver(DockingWindowsDragOverEventArgs eventArgs)
        {
            this.WindowsDragOver?.Invoke(this, eventArgs);
        }

        protected virtual void OnMenuOpening(DockingMenuEventArgs eventArgs)
        {
            this.MenuOpening?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Builds the menu of a window: Close, and for documents Close All, then lets the
        /// MenuOpening handlers change it.
        /// </summary>
        internal ContextMenu CreateWindowMenu(DockingWindow window)
        {
            var menu = new ContextMenu();
            var close = new MenuItem { Header = "Close" };
            close.Click += (s, e) => window.Close();
            menu.Items.Add(close);

            if (window is DocumentWindow)
            {
                menu.Items.Add(new MenuItem { Header = "Close All Documents", Command = this.CloseAllDocumentsCommand });
            }

            this.OnMenuOpening(new DockingMenuEventArgs(window, menu, window.MenuKind));
            return menu;
        }

        internal static void RemoveFromParent(DockingWindow window)
        {
            switch (LogicalTreeHelper.GetParent(window) ?? VisualTreeHelper.GetParent(window))
            {
                case ItemsControl itemsControl when itemsControl.Items.Contains(window):
                    itemsControl.Items.Remove(window);
                    break;
                case TabItem tabItem when tabItem.Parent is ItemsControl tabs:
                    tabs.Items.Remove(tabItem);
                    break;
                case Panel panel:
                    panel.Children.Remove(window);
                    break;
                case ContentControl contentControl:
                    contentControl.Content = null;
                    break;
                case Decorator decorator:
                    decorator.Child = null;
                    break;
            }
        }

        private static IEnumerable<DockingWindow> FindWindows(DependencyObject root)
        {
            if (root == null)
            {
                return Enumerable.Empty<DockingWindow>();
            }

            var found = new List<DockingWindow>();
            var pending = new Stack<DependencyObject>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (current is DockingWindow window)
                {
                    found.Add(window);
                }

                if (current is DockSite && current != root)
                {
                    continue;
                }

                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                {
                    pending.Push(child);
                }
            }

            return found;
        }

        private sealed class CloseAllDocumentsCommandImpl : ICommand
        {
            private readonly DockSite owner;

            public CloseAllDocumentsCommandImpl(DockSite owner)
            {
                this.owner = owner;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return this.owner.DocumentWindows.Any();
            }

            public void Execute(object parameter)
            {
                this.owner.CloseWindows(this.owner.DocumentWindows.ToList());
            }
        }
    }
}
