namespace RENVINIX.Atlas.Platform.Services
{
    using RENVINIX.Atlas.Api.Model;

    /// <summary>
    /// Represents a service for cleanup up orphaned PDA's and series in workbooks.
    /// </summary>
    public interface IWorkbookCleanupService
    {
        /// <summary>
        /// Cleans up the workbook object by removing all orphaned PDA's and series, and updates the named data reference.
        /// </summary>
        void CleanupWorkbook(Workbook workbook);
    }
}
