/*
 * Message dialog view model for choosing a set. It holds a list of set option strings, a settable
 * selected set, a new set option flag, the composite session container controllers involved, and
 * an OK command.
 */
using System.Collections.Generic;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface ISetSelectionDialogViewModel : IMessageDialogViewModel
    {
        ICommand OkButtonCommand { get; }
        string SelectedSet { get; set; }
        IList<string> SetOptions { get; }
        IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers { get; set; }
        bool NewSetOption { get; set; }
    }
}
