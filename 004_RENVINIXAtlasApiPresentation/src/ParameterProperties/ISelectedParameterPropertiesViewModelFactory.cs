/*
 * Creates a view model of a caller-chosen class type for a given parameter controller.
 */
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Api.Presentation.ParameterProperties
{
    public interface ISelectedParameterPropertiesViewModelFactory
    {
        T Create<T>(IParameterController parameterController) where T : class, ISelectedParameterPropertiesViewModel;
    }
}
