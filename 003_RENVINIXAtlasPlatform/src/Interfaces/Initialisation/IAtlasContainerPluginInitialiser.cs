/*
 * Adds no members to IInitialise; the type names one initialisation step.
 */
using RENVINIX.Atlas.Api.Initialisation;

namespace RENVINIX.Atlas.Platform.Interfaces.Initialisation
{
    internal interface IAtlasContainerPluginInitialiser : IInitialise
    {
    }
}
