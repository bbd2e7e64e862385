using System;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// Represents a service for registering and unregistering parameter presenters.
    /// </summary>
    public interface ISelectedParameterPresenterRegistry
    {
        /// <summary>
        /// Gets the the registration info based on the scope identity.
        /// </summary>
        /// <param name="scopeIdentity">The selected element </param>
        /// <returns>The instance info.</returns>
        ISelectedParameterPresenterRegistration Get(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Derive a view and class based on data inspection.
        /// </summary>
        /// <param name="displayName">Display name for the selected parameter presenter.</param>
        /// <param name="viewType">The view type.</param>
        /// <param name="viewModelType">The view model type.</param>
        /// <param name="canAddParametersToDisplay">True if the presenter allows parameters to be added.</param>
        ISelectedParameterPresenterRegistration Register(string displayName, Type viewType, Type viewModelType, bool canAddParametersToDisplay = true);
    }
}
