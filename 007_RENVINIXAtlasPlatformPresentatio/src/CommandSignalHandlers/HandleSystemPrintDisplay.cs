/*
 * Print handler for SystemPrintDialog signals. SkipPrintPreview is initialised to true, so true is
 * passed as the preview flag to ShowPrintDialog for every signal it handles.
 */
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.CommandSignalHandlers
{
    public sealed class HandleSystemPrintDisplay : HandlePrintDisplayBase<SystemPrintDialog>
    {
        public HandleSystemPrintDisplay(
            ISignalBus signalBus,
            IDisplayFactory displayFactory,
            IDialogProvider dialogProvider,
            ILogger logger)
            : base(signalBus, displayFactory, dialogProvider, logger)
        {
        }

        protected override bool SkipPrintPreview { get; } = true;
    }
}
