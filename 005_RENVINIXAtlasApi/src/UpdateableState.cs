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
    // Names other versions use: Normal is Running, Stepped is RunOnce.
    Normal = Running,
    Stepped = RunOnce
  }
}
