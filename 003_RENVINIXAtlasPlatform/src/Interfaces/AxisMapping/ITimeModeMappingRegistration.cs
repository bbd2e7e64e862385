using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Platform.Interfaces.AxisMapping
{
    /// <summary>
    /// The registration of the built-in time mapping.
    /// </summary>
    public interface ITimeModeMappingRegistration : IXAxisMappingRegistration
    {
    }
}
