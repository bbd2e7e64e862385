using System;
using RENVINIX.Atlas.Api.Core;

namespace RENVINIX.Atlas.Api.Presentation.ParameterBrowser
{
    /// <summary>
    /// Represents a configuration file based registration of resources required 
    /// to create views, view models which compose an Atlas Selected Parameter Presenter experience.
    /// </summary>
    public interface ISelectedParameterPresenterRegistration
    {
        /// <summary>
        /// Gets whether parameters can be added to display.
        /// </summary>
        bool CanAddParametersToDisplay { get; }

        /// <summary>
        /// Gets or sets the type of the display.
        /// </summary>
        string DisplayType { get; set; }

        /// <summary>
        /// Gets or sets the type of the view model.
        /// </summary>
        Type ViewModelType { get; set; }

        /// <summary>
        /// Gets or sets the type of the view.
        /// </summary>
        Type ViewType { get; set; }
    }
}
