/*
 * Shared contract exposing the observable list of x-axis mapping adapters.
 */
namespace RENVINIX.Atlas.Api.Presentation.AxisMapping
{
    public interface IXAxisMappingsViewModelBase
    {
        INotifyingCollection<IXAxisMappingAdapterViewModel> XAxisMappings { get; }
    }
}
