/*
 * A parameter properties view model tied to one parameter controller, whose properties can be set
 * from a sequence of model properties.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.ParameterProperties
{
    public interface ISelectedParameterPropertiesViewModel : IParameterPropertiesViewModel
    {
        IParameterController ParameterController { get; }

        void SetProperties(IEnumerable<ModelProperty> properties);
    }
}
