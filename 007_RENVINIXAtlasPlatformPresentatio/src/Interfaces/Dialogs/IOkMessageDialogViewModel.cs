/*
 * Message dialog view model with a single OK command and a settable flag marking the message as an
 * error.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IOkMessageDialogViewModel : IMessageDialogViewModel
    {
        bool IsError { get; set; }
        ICommand OkButtonCommand { get; }
    }
}
