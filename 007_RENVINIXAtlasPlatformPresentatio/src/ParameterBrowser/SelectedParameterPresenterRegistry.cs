using System;
using System.Collections.Concurrent;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser
{
    /// <summary>
    /// Holds, per display type, the view and view model that present the parameters selected on a
    /// display of that type. A display is matched by the type name of its scope identity; a later
    /// registration for the same display type replaces the earlier one.
    /// </summary>
    internal sealed class SelectedParameterPresenterRegistry : ISelectedParameterPresenterRegistry
    {
        private readonly ConcurrentDictionary<string, ISelectedParameterPresenterRegistration> registrations =
            new ConcurrentDictionary<string, ISelectedParameterPresenterRegistration>(StringComparer.Ordinal);

        /// <summary>
        /// Null when the scope is null or no presenter is registered for its display type.
        /// </summary>
        public ISelectedParameterPresenterRegistration Get(IScopeIdentity scopeIdentity)
        {
            if (scopeIdentity?.TypeName == null)
            {
                return null;
            }

            return this.registrations.TryGetValue(scopeIdentity.TypeName, out var registration) ? registration : null;
        }

        public ISelectedParameterPresenterRegistration Register(string displayName, Type viewType, Type viewModelType, bool canAddParametersToDisplay = true)
        {
            var registration = new SelectedParameterPresenterRegistration(canAddParametersToDisplay)
            {
                DisplayType = displayName,
                ViewType = viewType,
                ViewModelType = viewModelType
            };

            this.registrations[displayName] = registration;
            return registration;
        }

        private sealed class SelectedParameterPresenterRegistration : ISelectedParameterPresenterRegistration
        {
            public SelectedParameterPresenterRegistration(bool canAddParametersToDisplay)
            {
                this.CanAddParametersToDisplay = canAddParametersToDisplay;
            }

            public bool CanAddParametersToDisplay { get; }

            public string DisplayType { get; set; }

            public Type ViewModelType { get; set; }

            public Type ViewType { get; set; }
        }
    }
}
