/*
 * Adds a typed list of the selected parameter property view models, with T constrained to
 * ISelectedParameterPropertiesViewModel.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Presentation.ParameterProperties
{
    public interface ISelectedParameterPropertiesContainerViewModel<T> : ISelectedParameterPropertiesContainerViewModel where T : ISelectedParameterPropertiesViewModel
    {
        IList<T> SelectedParameterPropertiesViewModels { get; }
    }
}
