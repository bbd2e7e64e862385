/*
 * Immutable bundle of the workbook to save, its file path and an auto-save flag, used as the
 * SaveWorkbook signal payload.
 */
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    public class SaveWorkbookPayload
    {
        /// <summary>
        /// No argument is checked, so a null workbook or path passes through.
        /// </summary>
        public SaveWorkbookPayload(Workbook workbook, bool isAutoSave, string filePath)
        {
            Workbook = workbook;
            IsAutoSave = isAutoSave;
            FilePath = filePath;
        }

        public Workbook Workbook { get; }
        public  string FilePath { get; }
        public bool IsAutoSave { get; }
    }
}
