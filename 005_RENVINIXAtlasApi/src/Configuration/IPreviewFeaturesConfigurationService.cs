namespace RENVINIX.Atlas.Api.Configuration
{
  /// <summary>
  /// Exposes preview feature switches read from configuration, and their values can change when the
  /// configuration changes.
  /// </summary>
  public interface IPreviewFeaturesConfigurationService
  {
    // NOTE You shouldn't call this everywhere, something should store the value returned, listen to the configuration changed and update accordingly.
    // This way if there's an expense associated with the decision it only need to happen when the configuration changes.
    bool IsNewVideoDisplayEnabled { get; }
  }
}
