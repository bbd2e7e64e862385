using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation
{
    /// <summary>
    /// A display that can be printed and copied to the clipboard.
    /// </summary>
    public interface IPrintableDisplayViewModel : IDisplayViewModel, IScopedActiveViewModel
    {
        bool IsInPrintMode { get; set; }
        IEnumerable<PrintOption> PrintOptions { get; }

        /// <summary>
        /// Called when copying to the clipboard fails, so the display can report the exception.
        /// </summary>
        void OnCopyToClipboardError(Exception ex);

        /// <summary>
        /// Requests that the printing be done by the shell
        /// </summary>
        void OnPrintExecuted();

        /// <summary>
        /// Asks for a preview before printing.
        /// </summary>
        void OnPrintPreview();
    }
}
