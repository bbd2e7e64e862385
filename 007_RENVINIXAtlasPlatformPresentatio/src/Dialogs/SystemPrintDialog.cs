/*
 * Wraps a WPF PrintDialog. RequestPrintSettings creates the dialog on first use and shows it, and
 * the other members then read from or print through that same dialog. Until RequestPrintSettings
 * has run, the printable area reads as 0 and GetPageImageableArea throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using System.Printing;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal sealed class SystemPrintDialog : ISystemPrintSettings
    {
        private System.Windows.Controls.PrintDialog printDialog;

        public double PrintableAreaHeight => printDialog?.PrintableAreaHeight ?? 0;

        public double PrintableAreaWidth => printDialog?.PrintableAreaWidth ?? 0;

        public Size GetPageImageableArea()
        {
            // The null-conditional chain gives null when no dialog exists yet, which leads to the
            // exception below.
            var capabilities = printDialog?.PrintQueue.GetPrintCapabilities();
            if (capabilities == null)
            {
                throw new PrintDialogException("Unable to determine the selected printer's capabilities");
            }

            var pageImageableArea = capabilities.PageImageableArea;

            // A missing imageable area yields a 0 by 0 size.
            return new Size(pageImageableArea?.OriginWidth ?? 0, pageImageableArea?.OriginHeight ?? 0);
        }

        public void PrintDocument(DocumentPaginator documentPaginator, string description)
        {
            // Requires RequestPrintSettings to have run first, so that printDialog is set.
            printDialog.PrintDocument(documentPaginator, description);
        }

        public bool RequestPrintSettings()
        {
            // The dialog is created once and reused, so the printer and ticket the user chose
            // carry over to later calls.
            printDialog = printDialog ?? CreatePrintDialog();
            // ShowDialog returns a nullable bool; its value is returned as it stands.
            return printDialog.ShowDialog().Value;
        }

        private static System.Windows.Controls.PrintDialog CreatePrintDialog()
        {
            var printDialog = new System.Windows.Controls.PrintDialog();
            // Starts from the queue's default ticket, then switches it to landscape.
            printDialog.PrintTicket = printDialog.PrintQueue.DefaultPrintTicket;
            printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
            return printDialog;
        }
    }
}
