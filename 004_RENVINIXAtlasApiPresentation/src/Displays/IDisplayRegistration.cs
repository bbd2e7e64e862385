using System;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Represents a configuration file based registration of resources required 
    /// to create views, view models which compose an generic Atlas Display experience.
    /// </summary>
    public interface IDisplayRegistration
    {
        /// <summary>
        /// Menu and toolbar entries are optional and can be replaced after registration.
        /// </summary>
        IDisplayInitiatorRegistration MenuRegistration { get; set; }

        /// <summary>
        /// Gets the canonical name of the display.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Toolbar entry that creates this display, kept separate from the menu entry.
        /// </summary>
        IDisplayInitiatorRegistration ToolbarRegistration { get; set; }

        /// <summary>
        /// Gets or sets the display capabilities.
        /// </summary>
        DisplayCapabilities DisplayCapabilities { get; set; }

        /// <summary>
        /// Gets the name of the display properties view registration.
        /// </summary>
        string DisplayPropertiesName { get; }

        /// <summary>
        /// Gets the display properties view model type.
        /// </summary>
        Type DisplayPropertiesViewModelType { get; }

        /// <summary>
        /// Gets the display properties view type.
        /// </summary>
        Type DisplayPropertiesViewType { get; }

        /// <summary>
        /// Gets the type of the display view model.
        /// </summary>
        Type DisplayViewModelType { get; }

        /// <summary>
        /// Gets the type of the view.
        /// </summary>
        Type DisplayViewType { get; }

        /// <summary>
        /// Gets the name of the parameter properties view registration.
        /// </summary>
        string ParameterPropertiesName { get; }
    }
}
