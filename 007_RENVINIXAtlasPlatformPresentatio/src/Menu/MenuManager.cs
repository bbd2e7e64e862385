/*
 * Builds and keeps the application menu tree from the registrations held by an IMenuRegistry, and
 * lets callers change flags on items found by a name path. The constructor builds the tree once
 * and then rebuilds it on every MenuItemRegistered event. Each rebuild takes a full snapshot of
 * the registry and creates items in order of path length, so parents exist before their children.
 * It then swaps in a new MenuItems collection, raising PropertyChanged and then MenuUpdated. The
 * Set methods change only the current tree, and the next rebuild creates new items from the
 * registrations, not from the previous items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Menu
{
    internal sealed class MenuManager : DisposableBase, IMenuManager
    {
        public MenuManager(ILogger logger, IAtlasMetrics metrics, IMenuRegistry menuRegistry)
        {
            this.menuRegistry = menuRegistry;
            this.logger = logger;
            this.metrics = metrics;
            // Refresh runs before the subscription, so the first tree holds the registrations
            // present now; later ones arrive through the event.
            Refresh();
            this.menuRegistry.MenuItemRegistered += OnMenuItemRegistered;
        }

        public event EventHandler MenuUpdated;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The whole collection is replaced on each Refresh instead of being edited, so bindings
        /// rely on the PropertyChanged raised by the setter; anyone still holding the old
        /// collection keeps the old tree.
        /// </summary>
        public ObservableCollection<IMenuItemViewModel> MenuItems
        {
            get => menuItems;
            private set
            {
                menuItems = value;
                NotifyPropertyChanged();
            }
        }

        public IMenuItemViewModel FindMenuItemFromPath(params string[] path)
        {
            // Searches a copy of the top-level list and descends one level per path segment; an
            // empty path returns null.
            List<IMenuItemViewModel> currentMenuItems = MenuItems.ToList();

            int lastDepth = path.Length - 1;
            for (int currentDepth = 0; currentDepth <= lastDepth; currentDepth++)
            {
                int localCurrentDepth = currentDepth;
                IMenuItemViewModel currentMenuItem = currentMenuItems.FirstOrDefault(x => x.Name == path[localCurrentDepth]);
                // A segment with no match doesn't end the search: the next segment is tried
                // against the same list. For [File, X, Open] with no X under File, Open is still
                // looked for among File's children; if the last segment has no match, the result
                // is null.
                if (currentMenuItem == null)
                {
                    continue;
                }

                if (currentDepth == lastDepth)
                {
                    return currentMenuItem;
                }

                currentMenuItems = currentMenuItem.MenuItems.ToList();
            }
            return null;
        }

        /// <summary>
        /// Reloads all menu items from registered menu providers.
        /// </summary>
        public void Refresh()
        {
            // The tree is built outside the lock and only the swap is guarded. The deferred
            // OrderBy result is enumerated by the ObservableCollection constructor inside the
            // lock, and when Refresh runs concurrently the last swap wins.
            IEnumerable<IMenuItemViewModel> menuStructure = BuildMenu();
            lock (updateLock)
            {
                MenuItems = new ObservableCollection<IMenuItemViewModel>(menuStructure);
            }
            // Raised after the new collection is in place, outside the lock.
            MenuUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void SetIsCheckable(bool value, params string[] path)
        {
            // Every setter goes through SetMenuItemProperty, which writes the named property by
            // reflection on the item that FindMenuItemFromPath returns.
            SetMenuItemProperty(x => x.IsCheckable, value, path);
        }

        public void SetIsChecked(bool value, params string[] path)
        {
            SetMenuItemProperty(x => x.IsChecked, value, path);
        }

        public void SetIsEnabled(bool value, params string[] path)
        {
            SetMenuItemProperty(x => x.IsEnabled, value, path);
        }

        public void SetIsSeparator(bool value, params string[] path)
        {
            SetMenuItemProperty(x => x.IsSeparator, value, path);
        }

        protected override void OnDisposeManagedResources()
        {
            // Detaching the handler stops registry events from triggering rebuilds after disposal.
            menuRegistry.MenuItemRegistered -= OnMenuItemRegistered;
        }

        private IEnumerable<IMenuItemViewModel> BuildMenu()
        {
            using (metrics.GetMetricTimer(MetricDefinitions.BuildMenu))
            {
                // ToList snapshots the registry, so registrations added meanwhile don't change the
                // set being built. The metric timer covers the snapshot and the tree building, but
                // not the deferred ordering of the result.
                List<IMenuRegistration> menuItemRegistrations = menuRegistry.RetrieveAll().ToList();

                return CreateTopDownMenuFromRegistrations(menuItemRegistrations);
            }
        }

        private IMenuItemViewModel CreateMenuItemForDepth(IMenuRegistration menuRegistration, int depth)
        {
            string[] itemPath = menuRegistration.Path;

            int lastPathIndex = itemPath.Length - 1;
            // A depth past the end of the path logs an error and yields null.
            if (depth > lastPathIndex)
            {
                logger.Error("Failed to create menu item for invalid path depth {0}.  Path = {1}", depth.ToString(), itemPath);
                return null;
            }

            // The leaf segment gets the registration's command and parameter; any other depth gets
            // a parent without a command but with the same flags.
            if (depth == lastPathIndex)
            {
                // this is an action item.
                MenuItemViewModel menuItemViewModel = new MenuItemViewModel(itemPath[depth], menuRegistration.SourceIdentifer, menuRegistration.Command, menuRegistration.CommandParameter, menuRegistration.Index)
                {
                    InputGestureText = menuRegistration.InputGestureText,
                    IsCheckable = menuRegistration.IsCheckable,
                    IsEnabled = menuRegistration.IsEnabled
                };
                // A segment made only of '-' characters, such as "-" or "---", or the separator
                // title the initialisers register is shown as a separator.
                if (itemPath[depth].All(x => x == '-') || itemPath[depth] == PresentationResources.MenuSeparatorTitle)
                {
                    menuItemViewModel.IsSeparator = true;
                }

                return menuItemViewModel;
            }
            else
            {
                // this is a parent item
                return new MenuItemViewModel(itemPath[depth], menuRegistration.SourceIdentifer, null, menuRegistration.Index)
                {
                    InputGestureText = menuRegistration.InputGestureText,
                    IsCheckable = menuRegistration.IsCheckable,
                    IsEnabled = menuRegistration.IsEnabled
                };
            }
        }

        private IEnumerable<IMenuItemViewModel> CreateTopDownMenuFromRegistrations(ICollection<IMenuRegistration> menuRegistrations)
        {
            // With no registrations the menu is empty and nothing is logged.
            if (!menuRegistrations.Any())
            {
                return Enumerable.Empty<IMenuItemViewModel>();
            }

            logger.Trace("Building top down menu structure...");
            List<IMenuItemViewModel> menuStructure = new List<IMenuItemViewModel>();

            // Registrations are handled by depth, shortest paths first, so a parent such as [File]
            // is already in the tree when [File, Open] at depth 1 looks for it.
            int maxDepth = menuRegistrations.Max(x => x.Path.Length - 1);
            for (int localDepth = 0; localDepth <= maxDepth; localDepth++)
            {
                foreach (IMenuRegistration menuRegistration in menuRegistrations.Where(x => x.Path.Length - 1 == localDepth))
                {
                    // A registration is skipped when its path already leads to an item with a
                    // command; an existing item without a command doesn't block it.
                    if (DuplicateCommandMenuItemViewModel(menuStructure, menuRegistration.Path, localDepth))
                    {
                        logger.Trace("Menu item already registered: Path = {0}", string.Join("->", menuRegistration.Path));
                    }
                    else
                    {
                        // Only registrations whose path ends at localDepth reach this point, so
                        // this creates the registration's leaf item.
                        IMenuItemViewModel menuItem = CreateMenuItemForDepth(menuRegistration, localDepth);
                        if (localDepth == 0)
                        {
                            menuStructure.Add(menuItem);
                        }
                        else
                        {
                            string[] menuItemParentPath = menuRegistration.Path.Take(menuRegistration.Path.Length - 1).ToArray();
                            // The parent is looked up by the path without its last segment; if no
                            // registration created that parent, the item is not added anywhere.
                            IMenuItemViewModel parentMenuItem = FindMenuItemViewModel(menuStructure, menuItemParentPath, menuItemParentPath.Length - 1);
                            parentMenuItem?.AddSubMenu(menuItem);
                        }
                    }
                }
            }

            // Only top-level items are sorted by Index here, and OrderBy is deferred, so the
            // sorting happens when the caller enumerates.
            return menuStructure.OrderBy(x => x.Index);
        }

        private bool DuplicateCommandMenuItemViewModel(IEnumerable<IMenuItemViewModel> menuItemViewModels, string[] path, int depth)
        {
            IMenuItemViewModel menuItemViewModel = FindMenuItemViewModel(menuItemViewModels, path, depth);
            // True only when an item already exists at the path and it has a command.
            return menuItemViewModel?.Command != null;
        }

        private IMenuItemViewModel FindMenuItemViewModel(IEnumerable<IMenuItemViewModel> existingMenuItem, string[] menuPath, int depth)
        {
            // Example: for the path [File, Open] at depth 1, File is matched among the given
            // items, then Open among File's children; depth 2 exceeds the path and returns null.
            int atlasMenuItemCount = menuPath.Length - 1;
            if (depth > atlasMenuItemCount)
            {
                return null;
            }

            IMenuItemViewModel result = existingMenuItem.FirstOrDefault(x => x.Name == menuPath[0]);
            if (result == null)
            {
                return null;
            }

            for (int currentDepth = 1; currentDepth <= depth; currentDepth++)
            {
                if (result.MenuItems != null)
                {
                    result = result.MenuItems.FirstOrDefault(x => x.Name == menuPath[currentDepth]);
                }
                if (result == null)
                {
                    return null;
                }
            }

            return result;
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnMenuItemRegistered(object sender, MenuItemRegisteredEventArgs eventArgs)
        {
            Refresh();
        }

        private void SetMenuItemProperty<TProperty>(System.Linq.Expressions.Expression<Func<IMenuItemViewModel, TProperty>> memberLamda, TProperty value, params string[] path)
        {
            // A missing item is logged and ignored, not thrown.
            IMenuItemViewModel menuItem = FindMenuItemFromPath(path);
            if (menuItem == null)
            {
                logger.Error("Failed to set property on menu item {0} as it could not be found in the current menu structure.", value.ToString(), string.Join("->", path));
                return;
            }

            // Only a lambda whose body is a direct member access, such as x => x.IsChecked, is
            // handled; any other expression is ignored without logging.
            if (!(memberLamda.Body is System.Linq.Expressions.MemberExpression memberSelectorExpression))
            {
                return;
            }

            // Only property members are written, through PropertyInfo.SetValue on the found item;
            // field members are left alone.
            if (memberSelectorExpression.Member is PropertyInfo property)
            {
                property.SetValue(menuItem, value, null);
            }
        }

        private readonly RENVINIX.Atlas.Api.Core.Diagnostics.ILogger logger;
        private readonly RENVINIX.Atlas.Api.Presentation.Menu.IMenuRegistry menuRegistry;
        private readonly RENVINIX.Atlas.Api.Diagnostics.IAtlasMetrics metrics;
        private ObservableCollection<IMenuItemViewModel> menuItems;
        /// <summary>
        /// Guards only the assignment of MenuItems in Refresh.
        /// </summary>
        private readonly object updateLock = new object();
    }
}
