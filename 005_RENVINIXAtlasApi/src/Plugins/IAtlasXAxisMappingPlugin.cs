/*
 * Plugin that receives an x-axis mapping register through RegisterXAxisMapping.
 */
using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Api.Plugins
{
    public interface IAtlasXAxisMappingPlugin : IAtlasPlugin
    {
        void RegisterXAxisMapping(IXAxisMappingRegister xAxisMappingRegister);
    }
}
