/*
 * Contract for registering display properties views by name and for getting or showing their view
 * models.
 */
namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    using RENVINIX.Atlas.Api.Presentation.Views;

    /// <summary>
    /// Represents the controller for displaying Display Properties
    /// </summary>
    public interface IDisplayPropertiesController
    {
        void AddDisplayProperties(string viewName, IView propertiesView);

        IDisplayPropertiesViewModel GetDisplayProperties(string displayPropertiesViewName);

        /// <summary>
        /// With no arguments, this uses the view name "DefaultDisplayPropertiesView" at
        /// PropertyLevel.Local.
        /// </summary>
        IDisplayPropertiesViewModel ShowDisplayProperties(string displayPropertiesViewName = "DefaultDisplayPropertiesView", PropertyLevel propertyLevel = PropertyLevel.Local);
    }
}
