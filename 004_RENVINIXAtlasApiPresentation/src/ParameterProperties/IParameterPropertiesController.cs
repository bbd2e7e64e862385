using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation.Displays;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Presentation.ParameterProperties
{
    /// <summary>
    /// Represents a controller for displaying specific Parameter Properties.
    /// </summary>
    public interface IParameterPropertiesController
    {
        /// <summary>
        /// Switches to the given controllers, and returns the previous level and selection through
        /// out parameters so the caller can restore them.
        /// </summary>
        IReadOnlyCollection<ISelectedParameterPropertiesViewModel> GetParameterProperties(PropertyLevel propertyLevel, string viewName, IReadOnlyCollection<IParameterController> parametersControllers, out PropertyLevel previousPropertyLevel, out IReadOnlyCollection<IParameterController> previousParametersControllers);

        /// <summary>
        /// Shows the Parameter Properties form for the current data context within that form.
        /// </summary>
        /// <param name="propertyLevel">The targeted scope for which properties should be displayed.</param>
        /// <param name="viewName">The name of the Parameter Properties form to display.</param>
        void ShowParameterProperties(PropertyLevel propertyLevel = PropertyLevel.Local, string viewName = "DefaultParameterPropertiesView");

        /// <summary>
        /// Shows the Parameter Properties form for the specified parameter model
        /// </summary>
        /// <param name="parameters">The parameter for which Parameter Properties should be displayed.</param>
        /// <param name="propertyLevel">The targeted scope for which properties should be displayed.</param>
        /// <param name="viewName">The name of the Parameter Properties form to display.</param>
        void ShowParameterProperties(IList<IParameter> parameters, PropertyLevel propertyLevel = PropertyLevel.Local, string viewName = "DefaultParameterPropertiesView");

        /// <summary>
        /// Shows the Parameter Properties form for the specified parameter model
        /// </summary>
        /// <param name="parametersControllers">The parameters controller for which Parameter Properties should be displayed.</param>
        /// <param name="propertyLevel">The targeted scope for which properties should be displayed.</param>
        /// <param name="viewName">The name of the Parameter Properties form to display.</param>
        void ShowParameterProperties(IList<IParameterController> parametersControllers, PropertyLevel propertyLevel = PropertyLevel.Local, string viewName = "DefaultParameterPropertiesView");
    }
}
