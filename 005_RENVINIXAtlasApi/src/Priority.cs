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
    Low = 0,
    // Names other versions use.
    // Initialisers run in descending order, so First runs before Critical and Lowest after Low.
    First = 6,
    Highest = 5,
    Lowest = -1,
    Normal = Medium
  }
}
