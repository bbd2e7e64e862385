/*
 * Closes the generic selected-items behaviour over IParameterSet for use in markup.
 */
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    public class ParameterSetListSelectedItemsBehaviour : ListSelectedItemsBehaviour<IParameterSet>
    {
    }
}
