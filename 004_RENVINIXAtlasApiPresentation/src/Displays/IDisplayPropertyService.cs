using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Represents a service that allows the specified Display Properties objects to specify a value
    /// that should be globalized, or an initial value that should be used.
    /// </summary>
    /// <remarks>
    /// Note that value provided in trackingProperties should have been tagged with <see cref="PropertyMetadataAttribute"/>
    /// to allow for the correct propagation of those values.  The <see cref="PropertyMetadataAttribute.PropertyLevel"/> specified indicates
    /// whether the infrastructure should make value global, or push the initial value <see cref="PropertyMetadataAttribute.IsGlobalized"/>
    /// </remarks>
    public interface IDisplayPropertyService
    {
        ICloneService CloneService { get; }
        IClipboardService ClipboardService { get; }
        /// <summary>
        /// Forces the named value to its global setting for the display behind the given properties
        /// view model.
        /// </summary>
        void ForceGlobalValue(IDisplayPropertiesViewModel displayPropertiesViewModel, string valueName);

        /// <summary>
        /// Reports whether the named property of this display model is held locally or globally.
        /// </summary>
        PropertyLevel GetPropertyLevel(Model.Display model, string propertyName);

        /// <summary>
        /// Marks the specified model property as being global.
        /// </summary>
        /// <param name="displayPropertiesViewModel">The display properties view model.</param>
        /// <param name="valueName">Name of the value.</param>
        void MakeGlobalValue(IDisplayPropertiesViewModel displayPropertiesViewModel, string valueName);

        /// <summary>
        /// Clears a global value for every display of the given type, so the display type string is
        /// the key, not an instance.
        /// </summary>
        void ClearGlobalValue(string displayType, string propertyName);

        /// <summary>
        /// Clears only this display's local value for the property.
        /// </summary>
        void ClearLocalValue(Model.Display display, string valueName);
    }
}
