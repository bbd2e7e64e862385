using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    using System;

    /// <summary>
    /// Represents the view model of all the Atlas Display Properties - extended by Presentation clients 
    /// to add provide access to user controllable features.
    /// </summary>
    public interface IDisplayPropertiesViewModel
    {
        /// <summary>
        /// Gets the DisplayViewModel for the current display properties.
        /// </summary>
        IDisplayViewModel DisplayViewModel { get; }

        /// <summary>
        /// Gets or sets whether the Display properties are active.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets the minimum property level.
        /// </summary>
        PropertyLevel MinimumPropertyLevel { get; set; }

        /// <summary>
        /// Event triggered when the display view model is changed [set].
        /// </summary>
        event EventHandler DisplayViewModelChanged;

        /// <summary>
        /// Get the minimum property level based on control data context 
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        /// The minimum property level.
        /// </returns>
        PropertyLevel GetPropertyLevel(string propertyName);

        /// <summary>
        /// Sets the display view model.
        /// </summary>
        /// <param name="displayViewModel">The display view model.</param>
        void SetDisplayViewModel(IDisplayViewModel displayViewModel);
    }
}
