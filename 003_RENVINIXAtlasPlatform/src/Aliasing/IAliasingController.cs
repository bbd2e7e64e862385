using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Aliasing;

/// <summary>
/// ApplyReplace receives the caller's own dictionary, so any entries it adds or replaces are
/// visible to the caller afterwards.
/// </summary>
public interface IAliasingController
{
    /// <summary>
    /// Process Aliasing items based on new replaces
    /// </summary>
    void ApplyReplace(
        string itemRewritedName,
        List<string> itemSourceNames,
        Dictionary<string, IParameter> aliasedDictionary);

    /// <summary>
    /// Apply rewrite rules to parameter list, creating a list of aliased and non-aliased parameters 
    /// </summary>
    IReadOnlyList<IParameter> GetAliasedParameters(IReadOnlyList<IParameter> sessionParameters);

    /// <summary>
    /// Save aliasing configuration in settings
    /// </summary>
    void SaveConfiguration();
}
