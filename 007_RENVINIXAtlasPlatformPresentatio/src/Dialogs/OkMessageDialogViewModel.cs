/*
 * Backs an OK-only message box. OK records DialogResult.OK and closes the window passed as the
 * command parameter. IsError switches the icon between the error icon and none.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal sealed class OkMessageDialogViewModel : MessageDialogViewModelBase, IOkMessageDialogViewModel
    {
        private const string ErrorIconSource = "pack://application:,,,/RENVINIX.Atlas.Platform.Presentation.Wpf;component/Resources/red.ico";
        private bool isError;

        public OkMessageDialogViewModel()
        {
            this.OkButtonCommand = new DelegateCommand<IWindow>(window => this.CloseWithResult(window, DialogResult.OK));
        }

        /// <summary>
        /// An error shows the error icon beside the message.
        /// </summary>
        public bool IsError
        {
            get => this.isError;
            set
            {
                // The icon is touched only when the flag actually changes. So setting IsError to
                // false clears ImageSource only if it was true before.
                if (this.SetProperty(ref this.isError, value))
                {
                    this.ImageSource = value ? ErrorIconSource : null;
                }
            }
        }

        public ICommand OkButtonCommand { get; }
    }
}
