using System.Collections.ObjectModel;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Print preview of one display, with the display's print options beside it.
    /// </summary>
    internal sealed class PrintDialogViewModel : MessageDialogViewModelBase, IPrintDialogViewModel
    {
        private IPrintableDisplayViewModel printTargetViewModel;
        private bool skipPrintPreview;

        public ObservableCollection<PrintOptionViewModel> PrintOptionViewModels { get; } = new ObservableCollection<PrintOptionViewModel>();

        public IPrintableDisplayViewModel PrintTargetViewModel
        {
            get => this.printTargetViewModel;
            set => this.SetProperty(ref this.printTargetViewModel, value);
        }

        /// <summary>
        /// When set, the dialog prints as soon as it is shown and closes again.
        /// </summary>
        public bool SkipPrintPreview
        {
            get => this.skipPrintPreview;
            set => this.SetProperty(ref this.skipPrintPreview, value);
        }
    }
}
