namespace RENVINIX.Atlas.Api.AxisMapping
{
  /// <summary>
  /// This enumerated type covers the different error or OK codes that may be
  /// returned from the chart when calling into the IXAxisMappedDataSource interface.
  /// </summary>
  public enum XAxisMappingOutputResultCode
  {
    /// <summary>
    /// OK is zero, so a default result reads as success.
    /// </summary>
    OK,
    FailedToGetPda,
    FailedToFindSamples,
    // Names other versions use.
    Success = OK,
    Succeeded = OK,
    NoSamplesFound = FailedToFindSamples,
    ParameterIdentifierForParameterInputWasNotFound,
    InvalidParameters,
    CouldNotMapXToV_Range
  }
}
