using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Base of the message dialog view models: title, message, an optional icon, keyboard focus
    /// and the result the dialog closed with. Buttons take the dialog window as their parameter.
    /// </summary>
    internal abstract class MessageDialogViewModelBase : ViewModelBase, IMessageDialogViewModel
    {
        private DialogResult dialogResult;
        private bool hasKeyboardFocus;
        private string imageSource;
        private string message;
        private string title;

        protected MessageDialogViewModelBase()
        {
            this.CancelButtonCommand = new DelegateCommand<IWindow>(this.ExecuteCancelButtonCommand);
        }

        public ICommand CancelButtonCommand { get; }

        public DialogResult DialogResult
        {
            get => this.dialogResult;
            protected set => this.SetProperty(ref this.dialogResult, value);
        }

        public bool HasKeyboardFocus
        {
            get => this.hasKeyboardFocus;
            set => this.SetProperty(ref this.hasKeyboardFocus, value);
        }

        /// <summary>
        /// Pack URI of the icon shown beside the message, or null for none.
        /// </summary>
        public string ImageSource
        {
            get => this.imageSource;
            set => this.SetProperty(ref this.imageSource, value);
        }

        public string Message
        {
            get => this.message;
            set => this.SetProperty(ref this.message, value);
        }

        public string Title
        {
            get => this.title;
            set => this.SetProperty(ref this.title, value);
        }

        /// <summary>
        /// Records the result and closes the window; a null window only records it.
        /// </summary>
        protected void CloseWithResult(IWindow window, DialogResult result)
        {
            this.DialogResult = result;
            window?.Close();
        }

        protected virtual void ExecuteCancelButtonCommand(IWindow window)
        {
            this.CloseWithResult(window, DialogResult.Cancel);
        }
    }
}
