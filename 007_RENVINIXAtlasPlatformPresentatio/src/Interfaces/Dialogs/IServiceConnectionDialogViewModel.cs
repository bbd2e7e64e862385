/*
 * Message dialog view model listing service connections in a deferred-notification observable
 * collection, with a settable selection. The add, properties and remove commands are typed
 * DelegateCommand<IWindow>, so each takes a window as its parameter.
 */
using System.Windows.Controls;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IServiceConnectionDialogViewModel : IMessageDialogViewModel
    {
        DelegateCommand<IWindow> AddButtonCommand { get; }
        DeferredNotificationObservableCollection<RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs.ServiceConnectionViewModel> Connections { get; }
        DelegateCommand<IWindow> PropertiesButtonCommand { get; }
        DelegateCommand<IWindow> RemoveButtonCommand { get; }
        RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs.ServiceConnectionViewModel SelectedConnection { get; set; }
    }
}
