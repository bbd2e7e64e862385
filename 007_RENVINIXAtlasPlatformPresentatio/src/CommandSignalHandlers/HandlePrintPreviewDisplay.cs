/*
 * Print handler for PrintDisplay signals. SkipPrintPreview is getter-only with no initialiser, so
 * it stays false for every instance and ShowPrintDialog is asked to keep the preview.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.CommandSignalHandlers
{
    public sealed class HandlePrintPreviewDisplay : HandlePrintDisplayBase<PrintDisplay>
    {
        public HandlePrintPreviewDisplay(
            ISignalBus signalBus,
            IDisplayFactory displayFactory,
            IDialogProvider dialogProvider,
            ILogger logger)
            : base(signalBus, displayFactory, dialogProvider, logger)
        {
        }

        protected override bool SkipPrintPreview { get; }
    }
}
