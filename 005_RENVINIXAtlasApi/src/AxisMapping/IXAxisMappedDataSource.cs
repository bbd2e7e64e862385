using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  /// <summary>
  /// This interface defines a service for providing the chart with the output of an
  /// XAxisMapping instance.
  /// </summary>
  public interface IXAxisMappedDataSource
  {
    /// <summary>
    /// shouldOffset selects whether output is offset. Failures come back as a result code rather
    /// than an exception.
    /// </summary>
    XAxisMappingOutputResult GetXAxisMappingOutputOverRange(
      CompositeSessionKey compositeSessionKey,
      long rangeStart,
      long rangeEnd,
      bool shouldOffset);
  }
}
