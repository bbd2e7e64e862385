namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Success is the zero value, so a default-initialised status reads as success rather than as an
  /// error.
  /// </summary>
  public enum InitialisationStatus
  {
    /// <summary>
    /// Status message indicating that the Initialisation was successful.
    /// </summary>
    Success,
    /// <summary>
    /// Status message indicating that a non-fatal (recoverable) error occurred.
    /// </summary>
    Error,
    /// <summary>
    /// Status message indicating that a fatal (unrecoverable) error occurred.
    /// </summary>
    FatalError
  }
}
