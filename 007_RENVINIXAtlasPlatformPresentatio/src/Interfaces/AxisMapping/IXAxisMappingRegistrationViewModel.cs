using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping
{
    /// <summary>
    /// One x-axis mapping plugin offered for selection; the selection window hands it back as
    /// the chosen registration.
    /// </summary>
    public interface IXAxisMappingRegistrationViewModel : IViewModel, IXAxisMappingRegistration
    {
    }
}
