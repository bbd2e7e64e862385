namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Values are not contiguous and 3 is unused, so compare by value, not by count.
  /// </summary>
  public enum Priority
  {
    Critical = 4,
    High = 2,
    Medium = 1,
    Low = 0
  }
}
