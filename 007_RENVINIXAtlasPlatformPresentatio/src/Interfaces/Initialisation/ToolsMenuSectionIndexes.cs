/*
 * Tools menu section indexes in blocks of ten: for example, database connections span 302 to 311,
 * and each next section starts one higher. Log has only a start.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Initialisation
{
    public enum ToolsMenuSectionIndexes
    {
        Top = 0,
        DatabaseConnectionsStartIndex = 302,
        DatabaseConnectionsEndIndex = 311,
        CalculatedParametersStartIndex = 312,
        CalculatedParametersEndIndex = 321,
        OptionsStartIndex = 322,
        OptionsEndIndex = 331,
        LicenceManagerStartIndex = 332,
        LicenceManagerEndIndex = 341,
        LogStartIndex = 342
    }
}
