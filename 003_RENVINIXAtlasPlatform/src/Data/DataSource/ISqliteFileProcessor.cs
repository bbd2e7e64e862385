namespace RENVINIX.Atlas.Platform.Data.DataSource;

/// <summary>
/// Reads session summaries from SQLite session files (.ssn2, .ssndb), one file or a whole folder
/// at a time.
/// </summary>
internal interface ISqliteFileProcessor : IFileProcessor
{
}
