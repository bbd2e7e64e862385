/*
 * Print dialog view model holding an observable collection of print option view models, the
 * printable display to print, and a flag to skip print preview.
 */
using System.Collections.ObjectModel;
using RENVINIX.Atlas.Api.Presentation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IPrintDialogViewModel : IMessageDialogViewModel
    {
        ObservableCollection<RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs.PrintOptionViewModel> PrintOptionViewModels { get; }
        IPrintableDisplayViewModel PrintTargetViewModel { get; set; }
        bool SkipPrintPreview { get; set; }
    }
}
