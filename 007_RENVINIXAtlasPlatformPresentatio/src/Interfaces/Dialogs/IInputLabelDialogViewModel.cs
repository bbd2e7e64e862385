/*
 * Message dialog view model for entering one label: Initialise seeds a default value, Value is
 * read-only, plus an OK command.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IInputLabelDialogViewModel : IMessageDialogViewModel
    {
        ICommand OkButtonCommand { get; }
        string Value { get; }
        void Initialise(string defaultValue);
    }
}
