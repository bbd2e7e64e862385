namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks;

/// <summary>
/// The steps of a workbook import, in the order they run.
/// </summary>
internal enum WorkbookServiceState
{
    /// <summary>
    /// Indicates we are in the import step performing a file translation from Open to XML
    /// </summary>
    Atlas9Import,

    /// <summary>
    /// Indicates we are post-processing the workbook XML
    /// </summary>
    Atlas9PostProcessing,
}
