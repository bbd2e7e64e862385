using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Api.Presentation.AxisMapping
{
    /// <summary>
    /// The configuration page view for the x-axis mappings.
    /// </summary>
    public interface IXAxisMappingsConfigurationView : IView
    {
    }
}
