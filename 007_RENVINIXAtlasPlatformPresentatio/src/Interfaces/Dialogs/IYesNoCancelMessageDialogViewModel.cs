/*
 * Message dialog view model with yes and no commands, plus a flag choosing whether the cancel
 * button, whose command is inherited, is shown.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IYesNoCancelMessageDialogViewModel : IMessageDialogViewModel
    {
        ICommand NoButtonCommand { get; }
        bool ShowCancelButton { get; set; }
        ICommand YesButtonCommand { get; }
    }
}
