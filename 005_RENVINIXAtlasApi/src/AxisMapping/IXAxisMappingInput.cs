/*
 * Input to a mapping: timestamps, sample arrays keyed by alias, a start and end time, and an
 * offset-to-zero flag.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingInput
  {
    IReadOnlyDictionary<string, double[]> AliasedSamples { get; }
    long[] Timestamps { get; }
    long StartTime { get; }
    long EndTime { get; }
    bool ShouldOffsetToZero { get; }
  }
}
