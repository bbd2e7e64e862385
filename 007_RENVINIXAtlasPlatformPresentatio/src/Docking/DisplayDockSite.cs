/*
 * Dock site that registers with the dock site manager, replaces the context menus of page and
 * display windows, and blocks docking into nested dockable displays. The constructor links the
 * site and subscribes its handlers; Dispose removes them once. Menus are built in this order: the
 * view model's primary items, an inline rename text box, then the secondary items. Every rename
 * box invokes one static rename command. When windows close, each display window's scoped view
 * model stops retrieving data, and the manager is told its scope was removed.
 */
using ActiproSoftware.Windows.Controls.Docking;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.Pages;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.ContextMenus;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Docking.Commands;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Docking
{
    public partial class DisplayDockSite : DockSite, IDisplayDockSite
    {
        #region Fields
        /// <summary>
        /// Description value that marks a docking window as a display; GetDisplays filters on it.
        /// </summary>
        private const string DisplayType = "Display";

        private readonly IAtlasDockSiteManager atlasDockSiteManager;
        private bool disposed;
        #endregion

        #region Properties
        /// <summary>
        /// Static, so each new dock site overwrites it; because the handler is a static method,
        /// every site ends up with the same behaviour.
        /// </summary>
        private static ICommand RenamePageCommand { get; set; }
        #endregion

        #region Public
        public DisplayDockSite()
        {
            ToolWindowsTitleBarContextContentAlignment = ContextContentAlignment.Left;

            // The constructor takes no arguments, so the manager comes from the service locator.
            atlasDockSiteManager = ServiceLocator.Resolve<IAtlasDockSiteManager>();
            atlasDockSiteManager.LinkDockSite(this);

            WindowsDragOver += OnWindowsDragOver;

            MenuOpening += HandleMenuOpening;
            ContextMenuOpening += HandleContextMenuOpening;

            RenamePageCommand = new DelegateCommand<RenameParameters>(ExecuteRenamePageCommand);

            atlasDockSiteManager.LinkDockSite(this);

            // The first dock site linked is the main window's; it hosts the displays and tool windows.
            if (atlasDockSiteManager.GetMainDockSite() == this)
            {
                HostWindows();
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Empty text turns the border red and leaves the title unchanged. Non-empty text sets the
        /// title and restores the default border only if it was red. For example, clearing the box
        /// gives a red border; typing "Flow" then sets the title to "Flow" and resets the border.
        /// </summary>
        private static void ExecuteRenamePageCommand(RenameParameters data)
        {
            if (string.IsNullOrEmpty(data.TextBox.Text))
            {
                data.TextBox.BorderBrush = ContextMenuItemTextBoxFactory.ErrorBrush;
                return;
            }

            data.ViewModel.Title = data.TextBox.Text;

            // ErrorBrush is the single Brushes.Red instance, so this Equals check matches the
            // brush that was set on the error path.
            if (data.TextBox.BorderBrush.Equals(ContextMenuItemTextBoxFactory.ErrorBrush))
            {
                data.TextBox.BorderBrush = ContextMenuItemTextBoxFactory.DefaultBrush;
            }
        }
        private static void HandleContextMenuOpening(object sender, ContextMenuEventArgs eventArgs)
        {
            // Only dock sites that also implement IPageDockSite get the page menu.
            if (sender is not DockSite dockSite || dockSite is not IPageDockSite)
                return;

            // When the mouse is over the hosted child, the child's own menu is left to open
            // instead.
            if (dockSite.Child?.IsMouseOver == true)
                return;

            if (dockSite.DataContext is not IPageViewModel window)
                return;

            // A fresh menu is built on each opening, and Closed resets it to null so items from an
            // earlier opening are not reused.
            dockSite.ContextMenu = new ContextMenu();
            SetupPageContextMenu(dockSite.ContextMenu, window);

            // We do not get a DockingMenuEventArgs here,
            // so the menu has to be opened and cleaned up here.
            dockSite.ContextMenu.IsOpen = true;
            dockSite.ContextMenu.Closed += (s, e) =>
            {
                dockSite.ContextMenu = null;
            };

            // Marking the event handled stops WPF from opening a menu of its own as well.
            eventArgs.Handled = true;
        }
        private static void SetupPageContextMenu(ContextMenu menu, IPageViewModel window)
        {
            menu.SetValue(AutomationProperties.AutomationIdProperty, "PageContextMenu");

            // Tracks the next insert position. For example, with two primary items and one
            // separator, they fill 0 to 2, the rename item goes to 3, and the secondary items
            // start at 4.
            var index = 0;

            foreach (var menuItemViewModel in window.GetPrimaryContextMenuItemsForWindow())
            {
                if (menuItemViewModel.IsSeparator)
                {
                    menu.Items.Insert(index++, new Separator());
                    continue;
                }

                menu.Items.Insert(index++, CreateMenuItem(menuItemViewModel));
            }

            // The post-increment passes the current position and then advances it past the rename
            // item.
            InjectRenameMenuItemCommand(index++, menu, window);

            foreach (var menuItemViewModel in window.GetSecondaryContextMenuItemsForWindow())
            {
                if (menuItemViewModel.IsSeparator)
                {
                    menu.Items.Insert(index++, new Separator());
                    continue;
                }

                menu.Items.Insert(index++, CreateMenuItem(menuItemViewModel));
            }

            foreach (var menuItem in menu.Items.OfType<MenuItem>())
            {
                // The ID comes from the header's ToString(); for the rename item, the header is a
                // DockPanel, not text.
                menuItem.SetValue(AutomationProperties.AutomationIdProperty, $"{menuItem.Header}_MenuItem");
            }
        }
        private static MenuItem CreateMenuItem(IContextMenuItemViewModel viewModel)
        {
            var menuItem = new MenuItem
            {
                Command = viewModel.Command,
                CommandParameter = viewModel.CommandParameter,
                Header =  viewModel.Name,
                Icon = viewModel.Icon,
                InputGestureText = viewModel.InputGestureText,
                IsCheckable = viewModel.IsCheckable,
                IsChecked = viewModel.IsChecked,
                IsEnabled = viewModel.IsEnabled
            };

            // Submenus are built recursively by CreateSubMenuItem, so nesting can go to any depth.
            foreach (IMenuItemViewModel subMenuItemViewModel in viewModel.MenuItems)
            {
                menuItem.Items.Add(CreateSubMenuItem(subMenuItemViewModel));
            }

            return menuItem;
        }
        private static MenuItem CreateSubMenuItem(IMenuItemViewModel viewModel)
        {
            var menuItem = new MenuItem
            {
                Command = viewModel.Command,
                CommandParameter = viewModel.CommandParameter,
                Header = viewModel.Name,
                Icon = viewModel.Icon,
                InputGestureText = viewModel.InputGestureText,
                IsCheckable = viewModel.IsCheckable,
                IsChecked = viewModel.IsChecked,
                IsEnabled = viewModel.IsEnabled
            };

            foreach (IMenuItemViewModel subMenuItemViewModel in viewModel.MenuItems)
            {
                menuItem.Items.Add(CreateSubMenuItem(subMenuItemViewModel));
            }

            return menuItem;
        }
        private static void InjectRenameMenuItemCommand(int index, ContextMenu menu, IScopedActiveViewModel viewModel)
        {
            var item = ContextMenuItemTextBoxFactory.Create(viewModel, RenamePageCommand, menu, PresentationResources.ContextMenuTitle);
            menu.Items.Insert(index, item);
        }
        private static void HandleMenuOpening(object sender, DockingMenuEventArgs eventArgs)
        {
            // Only the tool-window title-bar menu and the document-window selector menu are
            // changed.
            if (eventArgs.Kind != DockingMenuKind.ToolWindowsTitleBar && eventArgs.Kind != DockingMenuKind.DocumentWindowSelector) return;

            // Remove the close-all menu item, if present.
            var items = eventArgs.Menu.Items.OfType<MenuItem>().ToList();
            // Only the first item bound to the dock site's close-all-documents command is removed.
            var cac = ((DockSite)sender).CloseAllDocumentsCommand;
            foreach (var item in items)
            {
                if (cac == item.Command)
                {
                    eventArgs.Menu.Items.Remove(item);
                    break;
                }
            }

            // Display entries are added only when the display view model allows its window menu to
            // be changed.
            if (eventArgs.Window.DataContext is IDisplayViewModel window && window.CanModifyWindowContextMenu)
            {
                HandleDisplayContextMenuOpening(eventArgs, window);
            }
        }
        private static void HandleDisplayContextMenuOpening(DockingMenuEventArgs eventArgs, IDisplayViewModel window)
        {
            eventArgs.Menu.SetValue(AutomationProperties.AutomationIdProperty, "DisplayContextMenu");

            // Items are inserted from position 0, so any items the docking library already placed
            // in the menu shift below the display's entries.
            var index = 0;

            foreach (var menuItemViewModel in window.GetPrimaryContextMenuItemsForWindow())
            {
                if (menuItemViewModel.IsSeparator)
                {
                    eventArgs.Menu.Items.Insert(index++, new Separator());
                    continue;
                }

                eventArgs.Menu.Items.Insert(index++, CreateMenuItem(menuItemViewModel));
            }

            InjectRenameMenuItemCommand(index++, eventArgs.Menu, window);


            foreach (var menuItemViewModel in window.GetSecondaryContextMenuItemsForWindow())
            {
                if (menuItemViewModel.IsSeparator)
                {
                    eventArgs.Menu.Items.Insert(index++, new Separator());
                    continue;
                }

                eventArgs.Menu.Items.Insert(index++, CreateMenuItem(menuItemViewModel));
            }

            foreach (var menuItem in eventArgs.Menu.Items.OfType<MenuItem>())
            {
                menuItem.SetValue(AutomationProperties.AutomationIdProperty, $"{menuItem.Header}_MenuItem");
            }

            // Marks the menu event as handled once the display's items have been added.
            eventArgs.Handled = true;
        }
        #endregion

        #region IDisplayDockSite
        /// <summary>
        /// The change callback raises the instance's SerializationIdChanged event.
        /// </summary>
        public static readonly DependencyProperty SerializationIdProperty = DependencyProperty.Register("SerializationId", typeof(string), typeof(DisplayDockSite),
            new PropertyMetadata(null, HandleSerializationIdChanged));

        /// <summary>
        /// The registered name matches the CLR property name ParentScopeIndentity spelling, not the
        /// field name.
        /// </summary>
        public static readonly DependencyProperty ParentScopeIdentityProperty = DependencyProperty.Register("ParentScopeIndentity", typeof(string), typeof(DisplayDockSite),
            new PropertyMetadata(null));

        public event EventHandler SerializationIdChanged;

        public string ParentScopeIndentity
        {
            get => (string)GetValue(ParentScopeIdentityProperty);
            set => SetValue(ParentScopeIdentityProperty, value);
        }

        public string SerializationId
        {
            get { return (string)GetValue(SerializationIdProperty); }
            set { SetValue(SerializationIdProperty, value); }

        }
        #endregion

        #region IAtlasDockSite
        public void LinkDockSite(IAtlasDockSite atlasDockSite)
        {
            // The cast throws InvalidCastException if the argument is not a DockSite.
            LinkDockSite((DockSite)atlasDockSite);
        }

        public void UnlinkDockSite(IAtlasDockSite atlasDockSite)
        {
            try
            {
                // Any exception raised while unlinking is swallowed.
                UnlinkDockSite((DockSite)atlasDockSite);
            }
            catch
            {
                // ignored
            }
        }
        #endregion

        #region IDispose
        public void Dispose()
        {
            Dispose(true);
        }
        protected void Dispose(bool disposing)
        {
            // The disposed flag makes repeat calls do nothing, so handlers are detached only once.
            if (!disposed)
            {
                if (disposing)
                {
                    WindowsDragOver -= OnWindowsDragOver;
                    MenuOpening -= HandleMenuOpening;
                    ContextMenuOpening -= HandleContextMenuOpening;
                    hostSubscriptions?.Dispose();
                }

                disposed = true;
            }
        }
        #endregion

        #region Overrides
        protected override void OnWindowsClosing(DockingWindowsEventArgs eventArgs)
        {
            // Only tool windows are considered; other docking windows in the event are ignored.
            var windows = eventArgs.Windows.Select(window => window).OfType<ToolWindow>().ToList();

            // Do not close a single window that its display marks as not to be closed
            var viewModel = windows.FirstOrDefault()?.DataContext as IDockableDisplay;

            // Closing is blocked only when exactly one tool window is closing and its name is in
            // its display's DisplaysNotToClose list. For example, closing a lone window named
            // "Trend" that is in the list skips the base call, so the window stays open. An empty
            // list of windows, or windows without an IDockableDisplay, closes normally.
            if (viewModel is null || windows.Count > 1 || !viewModel.DisplaysNotToClose.Contains(windows.FirstOrDefault()?.Name))
            {
                base.OnWindowsClosing(eventArgs);
            }
            
        }
        private static IEnumerable<DockingWindow> GetDisplays(IEnumerable<DockingWindow> windows)
        {
            return windows.Where(x => x.Description == DisplayType);
        }
        protected override void OnWindowsClosed(DockingWindowsEventArgs eventArgs)
        {
            // The base handling runs first, and the notifications follow after the windows have
            // closed.
            base.OnWindowsClosed(eventArgs);

            var displayDockingWindows = GetDisplays(eventArgs.Windows);

            NotifyDisplayDockSitesRemoved(displayDockingWindows);
            OnHostedWindowsClosed(eventArgs.Windows);
        }
        private void NotifyDisplayDockSitesRemoved(IEnumerable<DockingWindow> displayWindows)
        {
            var scopedActiveViewModels = GetScopedActiveViewModels(displayWindows);

            foreach (var viewModel in scopedActiveViewModels)
            {
                // Data retrieval stops before the manager is told the scope was removed.
                viewModel.ShouldRetrieveData = false;
                atlasDockSiteManager.NotifyDisplayDockSiteRemoved(viewModel.ScopeIdentity);
            }
        }
        private static IEnumerable<IScopedActiveViewModel> GetScopedActiveViewModels(IEnumerable<DockingWindow> windows)
        {
            // ToList fixes the set of view models before the loop starts changing their state.
            return windows.Select(window => window.DataContext).OfType<IScopedActiveViewModel>().ToList();
        }

        private static void HandleSerializationIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (sender is DisplayDockSite dockDockSite)
                dockDockSite.SerializationIdChanged?.Invoke(dockDockSite, new EventArgs());
        }

        #endregion

        #region windows docking logic
        private void OnWindowsDragOver(object sender, DockingWindowsDragOverEventArgs e)
        {
            // only allow areas to dock on if it is not a nested display
            {
                // Host is the tool window that contains the dock site under the drag.
                var host = e.Target.DockSite.FindParent<ToolWindow>();
                if (host?.DataContext is IDockableDisplay)
                {
                    var ownerHost = host.FindParent<ToolWindow>();

                    // If the target sits in a dockable display that is itself inside another
                    // dockable display, every dock guide is hidden.
                    if (ownerHost?.DataContext is IDockableDisplay)
                    {
                        e.AllowedDockGuideKinds = DockGuideKinds.None; // no docking inside nested dockable displays
                        return;
                    }

                    // Otherwise, a dragged window whose selected display has any dockable nested
                    // display may not dock inside a dockable display.
                    if (e.DraggedDockHost.Child is ToolWindowContainer
                        {
                            SelectedWindow.DataContext: IDockableDisplay item
                        })
                    {
                        var hasNesting = item.NestedDisplays.Any(nd => nd is IDockableDisplay);
                        if (hasNesting)
                        {
                            // the IDockable display contains a nested display that is dockable, so do not allow it to dock in another dockable.
                            e.AllowedDockGuideKinds = DockGuideKinds.None;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
