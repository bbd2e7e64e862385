namespace RENVINIX.Atlas.Api.Presentation.AxisMapping
{
    /// <summary>
    /// Represents a view model for the collection of available X-Axes and the default X-axis.
    /// </summary>
    public interface IXAxisMappingsViewModel : IXAxisMappingsViewModelBase
    {
        /// <summary>
        /// The mapping used when no other one is chosen.
        /// </summary>
        IXAxisMappingAdapterViewModel DefaultXAxisMapping { get; }
    }
}
