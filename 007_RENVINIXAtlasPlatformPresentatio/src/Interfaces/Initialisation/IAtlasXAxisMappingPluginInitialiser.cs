/*
 * Empty IInitialise interface giving the x-axis mapping plugin initialiser a type.
 */
using RENVINIX.Atlas.Api.Initialisation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation
{
    public interface IAtlasXAxisMappingPluginInitialiser : IInitialise
    {
    }
}
