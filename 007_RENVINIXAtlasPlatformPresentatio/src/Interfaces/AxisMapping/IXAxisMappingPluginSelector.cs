/*
 * Selects one x-axis mapping registration, given an owner window, and returns that registration.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping
{
    internal interface IXAxisMappingPluginSelector
    {
        IXAxisMappingRegistration SelectXAxisMappingPlugin(IWindow owner);
    }
}
