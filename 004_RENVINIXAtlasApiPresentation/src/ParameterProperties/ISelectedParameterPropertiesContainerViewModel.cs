/*
 * Contract for a container view model that initialises parameter property view models at a given
 * property level. They can come from the current context, a parameter list or a controller list,
 * and the container exposes commands for clearing, forcing and making global values.
 */
using System.Collections.Generic;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Api.Presentation.ParameterProperties
{
    public interface ISelectedParameterPropertiesContainerViewModel
    {
        ICommand ClearGlobalValueCommand { get; }

        ICommand ForceGlobalValueCommand { get; }

        ICommand MakeGlobalValueCommand { get; }

        void Initialise(PropertyLevel propertyLevel);

        void Initialise(PropertyLevel propertyLevel, IList<IParameter> parameters);

        void Initialise(PropertyLevel propertyLevel, IList<IParameterController> parametersControllers);

        /// <summary>
        /// Hands back, through its out parameters, the property level and controllers that were in
        /// effect before the switch.
        /// </summary>
        IReadOnlyCollection<ISelectedParameterPropertiesViewModel> SwitchParameterControllers(PropertyLevel propertyLevel, IReadOnlyCollection<IParameterController> parametersControllers, out PropertyLevel previousPropertyLevel, out IReadOnlyCollection<IParameterController> previousParametersControllersSelection);
    }
}
