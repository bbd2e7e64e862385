namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Running is the zero value and so the default state.
  /// </summary>
  public enum UpdateableState
  {
    Running,
    Paused,
    RunOnce,
    Faulted,
    // Names other versions use.
    Normal = 4,
    Stepped = 5
  }
}
