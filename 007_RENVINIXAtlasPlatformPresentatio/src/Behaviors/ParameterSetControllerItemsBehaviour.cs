/*
 * Closes the generic selected-items behaviour over IParameterSetController so markup can attach
 * it.
 */
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public sealed class ParameterSetControllerItemsBehaviour : ListSelectedItemsBehaviour<IParameterSetController>
    {
    }
}
