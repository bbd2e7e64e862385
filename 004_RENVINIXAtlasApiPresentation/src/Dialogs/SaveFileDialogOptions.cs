/*
 * A plain bag of save-file dialog settings with public setters and no validation. Each property
 * keeps its CLR default (false, null or 0) until a caller sets it.
 */
namespace RENVINIX.Atlas.Api.Presentation.Dialogs
{
    public class SaveFileDialogOptions
    {
        public bool CheckPathExists { get; set; }

        public bool CheckFileExists { get; set; }

        public bool OverwritePrompt { get; set; }

        public bool CreatePrompt { get; set; }

        public bool AddExtension { get; set; }

        public bool ValidateNames { get; set; }

        public string FileName { get; set; }

        public string Filter { get; set; }

        public string DefaultExt { get; set; }

        public string InitialDirectory { get; set; }

        public bool SupportMultiDottedExtensions { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Left at 0 unless set, and no range check happens here.
        /// </summary>
        public int FilterIndex { get; set; }
    }
}
