/*
 * Creates an x-axis mapping adapter view model for a given x-axis mapping adapter.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping
{
    public interface IXAxisMappingAdapterViewModelFactory
    {
        IXAxisMappingAdapterViewModel Create(IXAxisMappingAdapter xAxisMappingAdapter);
    }
}
