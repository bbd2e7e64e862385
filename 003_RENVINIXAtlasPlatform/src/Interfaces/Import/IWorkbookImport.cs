/*
 * Reads display, page and workbook files from a path and returns them as XML strings, and checks
 * an XML string against two workbook formats.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Import
{
    interface IWorkbookImport
    {
        string ImportDisplayXml(string path);

        string ImportPageXml(string path);

        string ImportWorkbookXml(string path);

        bool IsValidAtlas10Workbook(string xml);

        bool IsValidAtlas9Workbook(string xml);
    }
}
