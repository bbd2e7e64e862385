/*
 * Message dialog view model with a configurable action button: its name and Action are settable.
 * Separate commands serve the action and close buttons, there is an Action for closing, and a flag
 * shows a cancel button.
 */
using System;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IManualMessageDialogViewModel : IMessageDialogViewModel
    {
        Action ActionButtonAction { get; set; }
        ICommand ActionButtonCommand { get; }
        string ActionButtonName { get; set; }
        ICommand CloseButtonCommand { get; }
        Action ClosedButtonAction { get; set; }
        bool ShowCancelButton { get; set; }
    }
}
