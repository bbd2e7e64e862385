/*
 * Backs a yes/no question box with a question icon. Yes and No each record their result and close
 * the window passed as the command parameter; Cancel comes from the base class.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal sealed class YesNoCancelMessageDialogViewModel : MessageDialogViewModelBase, IYesNoCancelMessageDialogViewModel
    {
        private const string QuestionIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/question.ico";
        private bool showCancelButton;

        public YesNoCancelMessageDialogViewModel()
        {
            // The icon is set once at construction. A caller can still replace it afterwards,
            // since the ImageSource setter is public.
            this.ImageSource = QuestionIconSource;
            this.YesButtonCommand = new DelegateCommand<IWindow>(window => this.CloseWithResult(window, DialogResult.Yes));
            this.NoButtonCommand = new DelegateCommand<IWindow>(window => this.CloseWithResult(window, DialogResult.No));
        }

        public ICommand NoButtonCommand { get; }

        public bool ShowCancelButton
        {
            get => this.showCancelButton;
            // This only exposes a flag for the view; the base class's cancel command exists
            // whether or not the button is shown.
            set => this.SetProperty(ref this.showCancelButton, value);
        }

        public ICommand YesButtonCommand { get; }
    }
}
