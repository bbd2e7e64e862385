using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// All the details needed to export a page.
    /// </summary>
    public class ExportPageData
    {
        /// <summary>
        /// Neither argument is checked; the file path and page are stored as given.
        /// </summary>
        public ExportPageData(string exportFileName, Page page)
        {
            // This is the full path of the target file, not only a file name.
            ExportFileName = exportFileName;
            Page = page;
        }

        /// <summary>
        /// Gets the path of the file to export.
        /// </summary>
        public string ExportFileName { get; private set; }

        /// <summary>
        /// Gets the page to export.
        /// </summary>
        public Page Page { get; private set; }
    }
}
