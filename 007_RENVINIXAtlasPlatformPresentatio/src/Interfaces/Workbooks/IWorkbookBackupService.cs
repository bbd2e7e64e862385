using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Workbooks;

internal interface IWorkbookBackupService
{
    /// <summary>
    /// Location of the workbook backups on disk
    /// </summary>
    string BackupsDirectory { get; }

    /// <summary>
    /// Backup should be called only when backups are enabled.
    /// </summary>
    bool BackupsEnabled { get; }

    /// <summary>
    /// Performs a backup of a workbook.
    /// </summary>
    /// <param name="workbook">The workbook to backup.</param>
    bool Backup(IWorkbook workbook);

    /// <summary>
    /// Checks if backup files for a given workbook name exist.
    /// </summary>
    /// <param name="workbookName">The workbook name to find backup files for.</param>
    /// <returns><c>True</c> if backup(s) were found, otherwise <c>false</c>.</returns>
    bool HasBackupsForWorkbook(string workbookName);
}
