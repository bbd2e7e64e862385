/*
 * Shared base of the dialog view models that extend it. It provides a cancel command, a read-only
 * dialog result, settable title and message, and a keyboard focus flag.
 */
using System.Windows;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;
using Point = System.Windows.Point;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IMessageDialogViewModel
    {
        ICommand CancelButtonCommand { get; }
        DialogResult DialogResult { get; }
        bool HasKeyboardFocus { get; set; }
        string Message { get; set; }
        string Title { get; set; }
    }
}
