/*
 * Keeps one registration per display name, matched regardless of letter case, and attaches extras
 * to it: capabilities, display and parameter properties views, and menu and toolbar entries. A
 * display must first be added with one of the Register overloads. Every other method looks the
 * name up and, when it is missing, changes nothing and returns null where it returns a value,
 * logging a warning in all cases except capabilities. Properties views are registered with the
 * view registry under names derived from the display name, and those names are also stored on the
 * registration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Displays
{
    internal sealed class DisplayRegistry : IDisplayRegistry
    {
        /// <summary>
        /// Example: display name Trend gives Trend.DisplayProperties and Trend.ParameterProperties;
        /// the same names go on the registration and into the view registry.
        /// </summary>
        private const string DisplayPropertiesFormatter = "{0}.DisplayProperties";
        private const string ParameterPropertiesFormatter = "{0}.ParameterProperties";
        private readonly ILogger logger;
        private readonly IViewRegistry viewRegistry;
        /// <summary>
        /// Names compare ordinally ignoring case, so Trend and TREND share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, DisplayRegistration> registrations = new(StringComparer.OrdinalIgnoreCase);

        public DisplayRegistry(IViewRegistry viewRegistry, ILogger logger)
        {
            this.viewRegistry = viewRegistry;
            this.logger = logger;
        }

        public IEnumerable<IDisplayRegistration> GetAllRegistrations()
        {
            // ConcurrentDictionary.Values is a snapshot, so later registrations do not appear in a
            // collection already returned.
            return this.registrations.Values;
        }

        public IDisplayRegistration GetRegistration(string displayName)
        {
            return !TryGetRegistration(displayName, out var registration)
                ? null
                : registration;
        }

        public IDisplayRegistration Register<TView, TViewModel>(string displayName)
        {
            var registration = new DisplayRegistration
            {
                DisplayName = displayName,
                DisplayViewType = typeof(TView),
                DisplayViewModelType = typeof(TViewModel),
                DisplayCapabilities = DisplayCapabilities.None
            };

            // TryAdd keeps the first registration for a name; a later Register with the same name
            // does not replace it.
            registrations.TryAdd(displayName, registration);

            return registration;
        }

        public IDisplayRegistration RegisterCapabilities(string displayName,
            DisplayCapabilities displayCapabilities)
        {
            // No target is passed, so an unknown name returns null without a warning.
            if (TryGetRegistration(displayName, out var registration))
            {
                registration.DisplayCapabilities = displayCapabilities;
            }

            return registration;
        }

        public IDisplayRegistration RegisterDisplayProperties<TViewModel>(string displayName) where TViewModel : DisplayPropertiesViewModelBase
        {
            if (TryGetRegistration(displayName, out var displayRegistration, "display properties"))
            {
                var name = string.Format(DisplayPropertiesFormatter, displayName);
                displayRegistration.DisplayPropertiesName = name;
                // This path registers through the view registry's display-properties view-model
                // method rather than pairing DefaultDisplayPropertiesView with a type, as the
                // Type-based methods do.
                viewRegistry.RegisterDisplayPropertiesViewModel<TViewModel>(name);
                logger.Trace("A display properties view has been registered for display type: {0}.", displayName);
            }

            return displayRegistration;
        }

        public IDisplayRegistration RegisterMenu(string displayName, string name, string description, string iconUri)
        {
            if (TryGetRegistration(displayName, out var displayRegistration, "menu item"))
            {
                var registration = new DisplayInitiatorRegistration
                {
                    Name = name,
                    Description = description,
                    IconUri = iconUri
                };

                displayRegistration.MenuRegistration = registration;
                logger.Trace("Menu item has been registered for display type: {0}.", displayName);
            }

            return displayRegistration;
        }

        public IDisplayRegistration RegisterParameterProperties<TViewModel>(string displayName)
            where TViewModel : ISelectedParameterPropertiesViewModel
        {
            if (TryGetRegistration(displayName, out var displayRegistration, "parameter properties"))
            {
                var name = string.Format(ParameterPropertiesFormatter, displayName);
                displayRegistration.ParameterPropertiesName = name;
                // The generic view model type is wrapped in the container interface, and
                // DefaultParameterPropertiesView serves as the view for every display.
                viewRegistry.RegisterView(name, typeof(DefaultParameterPropertiesView),
                    typeof(ISelectedParameterPropertiesContainerViewModel<TViewModel>));
                logger.Trace("A parameter properties view has been registered for display type: {0}.", displayName);
            }

            return displayRegistration;
        }

        public IDisplayRegistration RegisterToolbar(string displayName, string name, string description, string iconUri,
            bool iconOnly = true)
        {
            if (TryGetRegistration(displayName, out var displayRegistration, "toolbar item"))
            {
                // Toolbar entries carry IconOnly, which defaults to true; menu entries leave it
                // unset.
                var registration = new DisplayInitiatorRegistration
                {
                    Name = name,
                    Description = description,
                    IconUri = iconUri,
                    IconOnly = iconOnly
                };

                displayRegistration.ToolbarRegistration = registration;
                logger.Trace("Toolbar item has been registered for display type: {0}.", displayName);
            }

            return displayRegistration;
        }

        public void Register(string displayName, Type view, Type viewModel)
        {
            var registration = new DisplayRegistration
            {
                DisplayName = displayName,
                DisplayViewType = view,
                DisplayViewModelType = viewModel,
                DisplayCapabilities = DisplayCapabilities.None
            };

            // Same first-wins rule as the generic overload, but nothing is returned.
            registrations.TryAdd(displayName, registration);
        }

        public void RegisterPropertyViews(string displayName, Type displayPropertiesViewModel,
            Type parameterPropertiesViewModel)
        {
            if (TryGetRegistration(displayName, out var displayRegistration, "display properties"))
            {
                var name = string.Format(DisplayPropertiesFormatter, displayName);
                displayRegistration.DisplayPropertiesName = name;
                viewRegistry.RegisterView(name, typeof(DefaultDisplayPropertiesView), displayPropertiesViewModel);
                logger.Trace("A display properties view has been registered for display type: {0}.", displayName);
            }

            // The parameter part needs a found registration and a non-null view model type; a null
            // type skips it, and a missing display was already warned about above.
            if (parameterPropertiesViewModel != null && displayRegistration != null)
            {
                var name = string.Format(ParameterPropertiesFormatter, displayName);
                displayRegistration.ParameterPropertiesName = name;
                viewRegistry.RegisterView(name, typeof(DefaultParameterPropertiesView), parameterPropertiesViewModel);
                logger.Trace("A parameter properties view has been registered for display type: {0}.", displayName);
            }
        }

        public void RegisterDisplayPropertyView(string displayName, Type view, Type viewModel)
        {
            if (TryGetRegistration(displayName, out var displayRegistration, "display properties"))
            {
                var name = string.Format(DisplayPropertiesFormatter, displayName);
                displayRegistration.DisplayPropertiesName = name;
                viewRegistry.RegisterView(name, typeof(DefaultDisplayPropertiesView), viewModel);
                logger.Trace("A display properties view has been registered for display type: {0}.", displayName);
            }
        }

        private bool TryGetRegistration(string displayName, out DisplayRegistration registration,
            string target = null)
        {
            // Warnings need a target label; a lookup without one stays silent.
            var found = registrations.TryGetValue(displayName, out registration);
            if (!found && !string.IsNullOrEmpty(target))
            {
                logger.Warning(
                    "Failed to register {0} item for display type: {1}.  The display has not been registered.",
                    target, displayName);
            }

            return found;
        }
    }
}
