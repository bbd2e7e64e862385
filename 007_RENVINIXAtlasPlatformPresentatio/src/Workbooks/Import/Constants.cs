/*
 * String names used by workbook import. They cover root element and function group names for the
 * Atlas9 and Atlas10 formats, display type names, and the property and element names looked up in
 * an imported workbook.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
    internal static class Constants
    {
        /// <summary>
        /// Atlas9 workbooks use the root Atlas9Workbook and Atlas10 ones use Workbook, the same
        /// string as the Workbook constant further down.
        /// </summary>
        internal const string Atlas9RootElementName = "Atlas9Workbook";
        internal const string Atlas10RootElementName = "Workbook";
        /// <summary>
        /// The Atlas9 and Atlas10 function group names differ, and both begin with a colon.
        /// </summary>
        internal const string Atlas9FunctionAppGroupName = ":FDL";
        internal const string Atlas10FunctionAppGroupName = ":Functions";
        internal const string BarDisplay = "BarDisplay";
        internal const string BitDisplay = "BitDisplay";
        internal const string EventDisplay = "EventDisplay";
        internal const string ErrorDisplay = "ErrorDisplay";
        internal const string CircuitDisplay = "CircuitDisplay";
        internal const string CriticalMaximum = "CriticalMaximum";
        internal const string CriticalMinimum = "CriticalMinimum";
        internal const string CurrentValue = "CurrentValue";
        internal const string CurrentValueByType = "CurrentValueByType";
        internal const string DisplayOption = "DisplayOption";
        internal const string HistogramDisplay = "HistogramDisplay";
        internal const string IsApplied = "IsApplied";
        internal const string IsEdited = "IsEdited";
        internal const string LoadMapDisplay = "LoadMapDisplay";
        internal const string ModelProperty = "ModelProperty";
        internal const string Name = "Name";
        internal const string NumericDisplay = "NumericDisplay";
        internal const string OriginalValueByType = "OriginalValueByType";
        internal const string PropertyName = "PropertyName";
        /// <summary>
        /// Unlike most display constants here, this value and WaveformDisplay drop the Display
        /// suffix, so matches must use the value as written.
        /// </summary>
        internal const string ScatterplotDisplay = "Scatterplot";
        internal const string ShowWarningLimits = "ShowWarningLimits";
        internal const string SurfaceMapDisplay = "SurfaceMapDisplay";
        internal const string SummaryDisplay = "SummaryDisplay";
        internal const string StatisticLevel = "StatisticLevel";
        internal const string Value = "Value";
        internal const string WarningMaximum = "WarningMaximum";
        internal const string WarningMinimum = "WarningMinimum";
        /// <summary>
        /// These two values are upper case while YScaleMode is mixed case, so case-sensitive
        /// matches must keep each value's case.
        /// </summary>
        internal const string YScaleLocation = "YSCALELOCATION";
        internal const string YScaleMode = "YScaleMode";
        internal const string YScaleVisible = "YSCALEVISIBLE";
        internal const string WaveformDisplay = "Waveform";
        internal const string Workbook = "Workbook";
        internal const string Page = "Page";
        internal const string Display = "Display";
    }
}
