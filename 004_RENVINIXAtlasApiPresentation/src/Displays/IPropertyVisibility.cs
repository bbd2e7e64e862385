namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    /// <summary>
    /// Provides a mechanism to filter what properties are displayed in a ParameterProperties view.
    /// </summary>
    /// <remarks>
    /// Apply this interface to the IParameterPropertiesViewModel associated with a ParameterProperties view in order to post-filter the properties that the viewModel claims are applicable. This
    /// is for those scenarios where the <see cref="IParameterPropertiesViewModel"/> must apply to many Parameters, and for a particular View of that inheriting type, specific properties
    /// must be hidden.
    /// </remarks>
    public interface IPropertyVisibility
    {
        /// <summary>
        /// Gets whether the specified propertyName is visible in the context of this view type.
        /// </summary>
        bool GetPropertyVisibility(string propertyName);
    }
}
