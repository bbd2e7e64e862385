/*
 * Holds the string names of telemetry metric categories for the data, display, session, UI and
 * system areas. The SQL Race names contain a space, so these strings should not be treated as
 * single tokens.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics;

public static class MetricCategories
{
    public const string AtlasDataFetchOperation = "ATLAS_DataFetchOperation";
    public const string CategoryApplication = "ATLAS_Application";
    /// <summary>
    /// Every constant in this class begins with this value, so it serves as their shared prefix;
    /// for example, CategoryApplication is this value followed by Application.
    /// </summary>
    public const string CategoryBase = "ATLAS_";
    public const string CategoryDataAccess = "ATLAS_DataAccess";
    public const string CategoryDataAccessSqlRace = "ATLAS_DataAccess_SQL Race";
    public const string CategoryDisplays = "ATLAS_Display";
    public const string CategoryDisplaysAllChart = "ATLAS_Displays_Chart";
    /// <summary>
    /// CategoryDisplaysAllChart is built as this value followed by Chart.
    /// </summary>
    public const string CategoryDisplaysBase = "ATLAS_Displays_";
    public const string CategoryFilteringSelector = "ATLAS_Filtering";
    public const string CategoryPanning = "ATLAS_Panning";
    public const string CategoryParameterBrowser = "ATLAS_ParameterBrowser";
    public const string CategoryParameters = "ATLAS_Parameters";
    public const string CategoryEventFilter = "ATLAS_EventFilter";
    public const string CategoryErrorFilter = "ATLAS_ErrorFilter";
    public const string CategoryFunctions = "ATLAS_Functions";
    public const string CategoryRendering = "ATLAS_Rendering";
    public const string CategorySessionBrowser = "ATLAS_SessionBrowser";
    public const string CategorySession = "ATLAS_Session";
    public const string CategorySqlRaceAdapter = "ATLAS_SQL Race Adapter";
    public const string CategorySystem = "ATLAS_System";
    public const string CategoryUserInterface = "ATLAS_UI";
    public const string CategoryWorkbook = "ATLAS_Workbook";
    /// <summary>
    /// Extends CategoryDataAccessSqlRace with DataFetchOperation, with no separator between them.
    /// </summary>
    public const string SqlRaceDataFetchOperation = "ATLAS_DataAccess_SQL RaceDataFetchOperation";
}
