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
    Faulted
  }
}
