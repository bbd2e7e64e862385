using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Platform.Interfaces.AxisMapping
{
    /// <summary>
    /// The built-in x-axis mapping that plots against time.
    /// </summary>
    public interface ITimeModeMapping : IXAxisMapping
    {
    }
}
