/*
 * Wraps system printing. It gives the printable area width and height and the page imageable area
 * as a Size, requests print settings as a bool, and prints a paginated document with a
 * description.
 */
using System.Windows;
using System.Windows.Documents;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface ISystemPrintSettings
    {
        double PrintableAreaHeight { get; }
        
        double PrintableAreaWidth { get; }
        
        Size GetPageImageableArea();

        void PrintDocument(DocumentPaginator documentPaginator, string description);

        bool RequestPrintSettings();
    }
}
