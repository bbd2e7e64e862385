/*
 * Creates a workbook importer without taking any arguments.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Import
{
    interface IWorkbookImportFactory
    {
        IWorkbookImport Create();
    }
}
