// Stands in for the ActiproSoftware.Windows.Controls.Docking namespace (WPF control suite, docking part): plain stand-in.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// A window hosted in a dock site: a content control with a title and a description. Its
    /// context menu is built by the dock site, which lets handlers of
    /// <see cref="DockSite.MenuOpening"/> change it.
    /// </summary>
    public abstract class DockingWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DockingWindow), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(DockingWindow), new FrameworkPropertyMetadata(null));

        protected DockingWindow()
        {
            this.ContextMenuOpening += this.OnWindowContextMenuOpening;
        }

        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        public string Description
        {
            get { return (string)this.GetValue(DescriptionProperty); }
            set { this.SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// The nearest dock site above this window, or null.
        /// </summary>
        public DockSite DockSite
        {
            get
            {
                DependencyObject current = this;
                while (current != null)
                {
                    current = current is Visual ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
                    if (current is DockSite dockSite)
                    {
                        return dockSite;
                    }
                }

                return null;
            }
        }

        internal abstract DockingMenuKind MenuKind { get; }

        /// <summary>
        /// Closes this window through its dock site.
        /// </summary>
        public void Close()
        {
            var dockSite = this.DockSite;
            if (dockSite != null)
            {
                dockSite.CloseWindows(new[] { this });
            }
            else
            {
                DockSite.RemoveFromParent(this);
            }
        }

        private void OnWindowContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var dockSite = this.DockSite;
            if (dockSite == null || e.Handled)
            {
                return;
            }

            var menu = dockSite.CreateWindowMenu(this);
            if (menu.Items.Count == 0)
            {
                return;
            }

            menu.PlacementTarget = this;
            menu.Placement = PlacementMode.MousePoint;
            menu.IsOpen = true;
            e.Handled = true;
        }
    }

    /// <summary>
    /// A tool window.
    /// </summary>
    public class ToolWindow : DockingWindow
    {
        internal override DockingMenuKind MenuKind => DockingMenuKind.ToolWindowsTitleBar;
    }

    /// <summary>
    /// A document window.
    /// </summary>
    public class DocumentWindow : DockingWindow
    {
        internal override DockingMenuKind MenuKind => DockingMenuKind.DocumentWindowSelector;
    }

    /// <summary>
    /// A tabbed container of tool windows.
    /// </summary>
    public class ToolWindowContainer : TabControl
    {
        /// <summary>
        /// The selected window, or null.
        /// </summary>
        public DockingWindow SelectedWindow => this.SelectedItem as DockingWindow
            ?? (this.SelectedItem as TabItem)?.Content as DockingWindow;

        /// <summary>
        /// The windows in this container.
        /// </summary>
        public DockingWindow[] Windows => this.Items.OfType<object>()
            .Select(item => item as DockingWindow ?? (item as TabItem)?.Content as DockingWindow)
            .Where(window => window != null)
            .ToArray();
    }
}
