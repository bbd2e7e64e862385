namespace RENVINIX.Atlas.Api.Data
{
  public interface IDataRange
  {
    long End { get; }
    /// <summary>
    /// Frequency and SampleCount are settable, while SampleInterval is read-only.
    /// </summary>
    double Frequency { get; set; }
    /// <summary>
    /// Derived from Start and End rather than set.
    /// </summary>
    long Length { get; }
    int SampleCount { get; set; }
    long SampleInterval { get; }
    long Start { get; }

    // Can be called add sessionoffset but there are different offset concepts, so be explicit rather than concise
    IDataRange AddOffset(long value);
    long Center { get; }
    bool CheckIsInRange(IDataRange dataRange);
    bool CheckIsInRange(long timestamp);
    bool EndsAfter(IDataRange range);
    bool IsContainedWithin(long start, long end);
    bool IsEqualTo(IDataRange range);
    bool IsEqualTo(long start, long end);
    bool Overlaps(IDataRange compareRange);
    bool Overlaps(ILap lap);
    bool StartsBefore(IDataRange range);
    /// <summary>
    /// Returns an array because removing a known range can leave zero, one or two pieces.
    /// </summary>
    IDataRange[] Subtract(IDataRange knownRange);
  }
}
