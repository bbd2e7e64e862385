/*
 * Holds an x-axis mapping adapter, which SetXAxisMapping replaces.
 */
namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingConsumer
  {
    IXAxisMappingAdapter XAxisMappingAdapter { get; }
    void SetXAxisMapping(IXAxisMappingAdapter xAxisMappingAdapter);
  }
}
