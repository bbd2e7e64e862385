/*
 * Shared string constants used as identity keys. Each value matches its constant's name, with one
 * exception, so comparing against a literal string usually means using the name itself.
 */
namespace RENVINIX.Atlas.Api
{
  public static class WellKnownIdentities
  {
    public const string Alias = "Alias";
    public const string SetColor = "SetColor";
    public const string IndicatorColor = "IndicatorColor";
    public const string IsBackgroundParameter = "IsBackgroundParameter";
    public const string DefaultParameterPropertiesView = "DefaultParameterPropertiesView";
    public const string DefaultDisplayPropertiesView = "DefaultDisplayPropertiesView";
    public const string Display = "Display";
    public const string MainMenu = "MainMenu";
    /// <summary>
    /// Name and value differ here: anything keyed by this identity uses the text Workbook, not
    /// MainWindowIdentity.
    /// </summary>
    public const string MainWindowIdentity = "Workbook";
    public const string SetNumber = "SetNumber";
    public const string XAxisMappingPluginsWindow = "XAxisMappingPluginsWindow";
    public const string IsLoading = "IsLoading";
    public const string IsPinned = "IsPinned";
    public const string IsActive = "IsActive";
  }
}
