/*
 * Stores menu registrations grouped by the Guid of the source that made them, and raises
 * MenuItemRegistered when the stored set changes; MenuManager answers each event with a full
 * rebuild. Every public Register overload ends in the eight-parameter Register, which rejects a
 * path the same source already registered, assigns an automatic index when asked, stores the entry
 * and notifies. While a scope from DeferMenuItemRegistrationNotifications is open, notifications
 * are only recorded. A single event with a null registration follows when the blocker reports
 * Unblocked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Menu
{
    internal sealed class MenuRegistry : IMenuRegistry
    {
        private readonly Autofac.ILifetimeScope lifetimeScope;
        private readonly ILogger logger;
        /// <summary>
        /// Each source's list is a plain List, created on that Guid's first Register; Retrieve
        /// hands out this list itself.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IList<IMenuRegistration>> menuDescriptorsByRegistrar;
        /// <summary>
        /// Set when the blocker suppresses an event, and cleared once the single catch-up event has
        /// been raised.
        /// </summary>
        private bool hasPendingNotifications;

        public MenuRegistry(ILogger logger, Autofac.ILifetimeScope lifetimeScope) : this(logger, new ConcurrentDictionary<Guid, IList<IMenuRegistration>>())
        {
            // Only this constructor sets lifetimeScope, and with the internal one it stays null,
            // so the generic Register overloads that resolve command types need this constructor.
            this.lifetimeScope = lifetimeScope;
        }

        private readonly RefCountedNotifyingEntryBlocker menuItemRegisteredNotificationBlocker = new RefCountedNotifyingEntryBlocker();

        internal MenuRegistry(ILogger logger, ConcurrentDictionary<Guid, IList<IMenuRegistration>> menuDescriptorsByRegistrar)
        {
            this.menuDescriptorsByRegistrar = menuDescriptorsByRegistrar;
            this.logger = logger;

            // The Unblocked handler sends out the notifications suppressed while deferred.
            menuItemRegisteredNotificationBlocker.Unblocked += HandleEntryBlockerBlockerUnblocked;
        }

        public event EventHandler<MenuItemRegisteredEventArgs> MenuItemRegistered;

        public IDisposable DeferMenuItemRegistrationNotifications()
        {
            // Disposing the returned object ends the deferral.
            return menuItemRegisteredNotificationBlocker.Enter();
        }

        public void RefreshRegistrations(ICollection<MenuRegistryEntry> menuRegistryEntries)
        {
            // An empty collection does nothing and raises no event.
            if (menuRegistryEntries.Any())
            {
                // Each entry raises events through Unregister and Register; the deferral collapses
                // them into at most one event, so listeners rebuild once.
                using (DeferMenuItemRegistrationNotifications())
                {
                    Register(menuRegistryEntries);
                }
            }
        }

        public IMenuRegistration Register<TCommand>(Guid sourceIdentifier, int index, params string[] menuPath) where TCommand : ICommand
        {
            // The overloads fill omitted values with empty gesture text, enabled true, checkable
            // false and no command parameter.
            return Register<TCommand>(sourceIdentifier, string.Empty, index, menuPath);
        }

        public IMenuRegistration Register<TCommand>(Guid sourceIdentifier, string inputGestureText, int index, params string[] menuPath) where TCommand : ICommand
        {
            return Register(sourceIdentifier, lifetimeScope.ResolveType<TCommand>(), inputGestureText, true, false, index, menuPath);
        }

        public IMenuRegistration Register<TCommand, TCommandParameter>(Guid sourceIdentifier, int index, params string[] menuPath) where TCommand : ICommand
        {
            // The command parameter is also resolved from the scope, by its type.
            return Register(sourceIdentifier, lifetimeScope.ResolveType<TCommand>(), lifetimeScope.ResolveType<TCommandParameter>(), index, menuPath);
        }

        public IMenuRegistration Register(Guid sourceIdentifier, ICommand command, int index, params string[] menuPath)
        {
            return Register(sourceIdentifier, command, string.Empty, true, false, index, menuPath);
        }

        public IMenuRegistration Register(Guid sourceIdentifier, ICommand command, object commandParameter, int index, params string[] menuPath)
        {
            return Register(sourceIdentifier, command, commandParameter, string.Empty, true, false, index, menuPath);
        }

        public IMenuRegistration Register<TCommand>(Guid sourceIdentifier, string inputGestureText, bool isEnabled, bool isCheckable, int index, params string[] menuPath) where TCommand : ICommand
        {
            return Register(sourceIdentifier, lifetimeScope.ResolveType<TCommand>(), inputGestureText, isEnabled, isCheckable, index, menuPath);
        }

        public IMenuRegistration Register(Guid sourceIdentifier, ICommand command, string inputGestureText, bool isEnabled, bool isCheckable, int index, params string[] menuPath)
        {
            return Register(sourceIdentifier, command, null, inputGestureText, isEnabled, isCheckable, index, menuPath);
        }

        public IMenuRegistration Register(Guid sourceIdentifier, ICommand command, object commandParameter, string inputGestureText, bool isEnabled, bool isCheckable, int index, params string[] menuPath)
        {
            if (!menuDescriptorsByRegistrar.TryGetValue(sourceIdentifier, out IList<IMenuRegistration> existingMenuItems))
            {
                existingMenuItems = new List<IMenuRegistration>();
                // TryAdd fails only if another caller added a list for the same Guid between the
                // two calls; that case is logged and the registration is dropped with a null
                // result.
                if (!menuDescriptorsByRegistrar.TryAdd(sourceIdentifier, existingMenuItems))
                {
                    logger.Error("Failed to add item to menu registry:");
                    logger.Error("  {0, -20}: {1}", "Source Identifier", sourceIdentifier.ToString());
                    logger.Error("  {0, -20}: {1}", "Menu Path", string.Join("->", menuPath));
                    return null;
                }
            }

            // A duplicate path within the same source returns null without logging; paths
            // registered by different sources are not compared here.
            if (IsDuplicateMenuItem(menuPath, existingMenuItems))
            {
                return null;
            }

            if (logger.IsTraceEnabled)
            {
                logger.Trace("New menu item registered:");
                logger.Trace("  {0, -20}: {1}", "Source Identifier", sourceIdentifier.ToString());
                logger.Trace("  {0, -20}: {1}", "Menu Path", string.Join("->", menuPath));
            }

            // int.MaxValue asks for an automatic index. The shared counter starts at
            // ushort.MaxValue, so the first such request gets 65536 and the next 65537, which
            // sorts these items after explicit indexes below 65536.
            if (index == int.MaxValue)
            {
                index = Interlocked.Increment(ref currentIndex);
            }

            MenuRegistration menuItemDescriptor = new MenuRegistration(sourceIdentifier, command, commandParameter, inputGestureText, isEnabled, isCheckable, index, menuPath);
            // The entry is stored before the event fires, so a listener rebuilding from
            // RetrieveAll sees it.
            existingMenuItems.Add(menuItemDescriptor);

            OnMenuItemRegistered(menuItemDescriptor);
            return menuItemDescriptor;
        }

        public IEnumerable<IMenuRegistration> Retrieve(Guid sourceIdentifier)
        {
            if (menuDescriptorsByRegistrar.TryGetValue(sourceIdentifier, out IList<IMenuRegistration> menuItemDescriptors))
            {
                // Returns the stored list itself, so later registrations for this source appear in
                // it.
                return menuItemDescriptors;
            }

            logger.Information("Failed to retrieve items from menu registry for source: {0}", sourceIdentifier.ToString());

            // An unknown source logs at information level and gets a new empty list.
            return new List<IMenuRegistration>();
        }

        public IEnumerable<IMenuRegistration> RetrieveAll()
        {
            // Lazy: the lists are flattened only when enumerated, so callers should materialise
            // the result, as MenuManager does with ToList.
            return menuDescriptorsByRegistrar.Values.SelectMany(value => value);
        }

        public bool Unregister(Guid identifier)
        {
            if (menuDescriptorsByRegistrar.TryRemove(identifier, out IList<IMenuRegistration> menuItemDescriptors))
            {
                // Removes all registrations of that source at once and notifies with a null
                // registration.
                OnMenuItemRegistered(null);
                return true;
            }

            logger.Trace($"Failed to remove item from menu registry with identifier: {identifier}");

            return false;
        }

        private void HandleEntryBlockerBlockerUnblocked(object sender, EventArgs e)
        {
            // Nothing was suppressed while blocked, so no event is raised on unblock.
            if (!hasPendingNotifications)
            {
                return;
            }

            OnMenuItemRegistered(null);

            hasPendingNotifications = false;
        }

        private static bool IsDuplicateMenuItem(string[] menuPath, IEnumerable<IMenuRegistration> descriptors)
        {
            // Catering for '-' as a seperator between items. Item paths may be duplicated
            if (menuPath[menuPath.Length - 1] != PresentationResources.MenuSeparatorTitle)
            {
                // Example: [File, Open] becomes "File|Open" and matches any stored path with the
                // same segments in the same order.
                string menuPathIdentifier = string.Join("|", menuPath);
                foreach (string[] path in descriptors.Select(x => x.Path))
                {
                    string existingMenuPathIdentifier = string.Join("|", path);
                    if (menuPathIdentifier == existingMenuPathIdentifier)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void OnMenuItemRegistered(IMenuRegistration menuRegistration)
        {
            // We're not changing this EventHandler to StrongEventHandler
            // because it creates additional allocation on every MenuItemRegistered registration,
            // which is unnecessary and some types implementing IMenuReigstry assume this behavior.

            if (menuItemRegisteredNotificationBlocker.Blocked)
            {
                // The event is only remembered; the later catch-up event carries no registration.
                hasPendingNotifications = true;
                return;
            }

            // Listeners must accept a null registration, which Unregister and the catch-up path
            // also send.
            MenuItemRegisteredEventArgs eventArgs = new MenuItemRegisteredEventArgs(menuRegistration);
            MenuItemRegistered?.Invoke(this, eventArgs);
        }

        private void Register(IEnumerable<MenuRegistryEntry> menuRegistryEntries)
        {
            foreach (MenuRegistryEntry entry in menuRegistryEntries)
            {
                // Each entry replaces every registration of its source with this single one, using
                // the entry's index and path; the other values take the Register defaults.
                Unregister(entry.SourceIdentifier);
                Register(entry.SourceIdentifier, entry.Command, entry.Index, entry.MenuPath);
            }
        }

        /// <summary>
        /// Shared by all MenuRegistry instances and advanced atomically with Interlocked.
        /// </summary>
        private static int currentIndex = ushort.MaxValue;
    }
}
