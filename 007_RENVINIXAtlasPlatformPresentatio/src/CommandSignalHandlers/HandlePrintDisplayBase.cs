/*
 * Prints a display for the owning view model. The display is cloned under the owner's scope
 * identity, and the display factory builds a fresh view model for the copy, switched into print
 * mode. The dialog provider then shows the print dialog. Subclasses only decide, through
 * SkipPrintPreview, what is passed as the preview flag.
 */
using System;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.CommandSignalHandlers
{
    public abstract class HandlePrintDisplayBase<TSignal> :
        DisplayViewModelCommandSignalHandler<TSignal>
        where TSignal : SignalBase<Display>
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IDisplayFactory displayFactory;

        protected HandlePrintDisplayBase(
            ISignalBus signalBus,
            IDisplayFactory displayFactory,
            IDialogProvider dialogProvider,
            ILogger logger)
            : base(signalBus, logger)
        {
            this.displayFactory = displayFactory;
            this.dialogProvider = dialogProvider;
        }

        protected abstract bool SkipPrintPreview { get; }

        protected override void Execute(Display display)
        {
            PrintDisplay(display, SkipPrintPreview);
        }

        private void PrintDisplay(Display display, bool skipPrintPreview)
        {
            try
            {
                // Owner is not null here, because Execute is reached only after Handle has checked
                // it.
                var preparedDisplay = display.Clone(Owner.ScopeIdentity.Identity);
                // The created view model must implement both IDisposable and
                // IPrintableDisplayViewModel. Otherwise the as-cast yields null, and it is logged
                // below as non-printable. It is disposed when ShowPrintDialog returns.
                using (var vm = displayFactory.CreateViewModel(preparedDisplay.DisplayType) as IDisposable)
                {
                    if (!(vm is IPrintableDisplayViewModel printableVM))
                    {
                        Logger.Error($"Attempt to print a non-printable display of type {preparedDisplay.DisplayType}");
                        return;
                    }

                    // Print mode is set before the model is assigned and initialised, and the
                    // preview hook runs last, just before the dialog opens.
                    printableVM.IsInPrintMode = true;
                    printableVM.SetModel(preparedDisplay);
                    printableVM.Initialise();
                    printableVM.OnPrintPreview();

                    dialogProvider.ShowPrintDialog(printableVM, skipPrintPreview);
                }
            }
            catch (Exception exp)
            {
                // Exceptions from cloning, creating, initialising or showing the dialog end here
                // and are logged, not rethrown to Handle.
                Logger.Error($"Error while handling print signal from display of type {display.DisplayType}", exp);
            }
        }
    }
}
