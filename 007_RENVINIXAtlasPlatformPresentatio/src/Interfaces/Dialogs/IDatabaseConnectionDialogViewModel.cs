/*
 * Message dialog view model listing database connection view models in an observable collection.
 * It has a settable selected connection and add, properties, refresh and remove commands.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IDatabaseConnectionDialogViewModel : IMessageDialogViewModel
    {
        ICommand AddButtonCommand { get; }
        ObservableCollection<IDatabaseConnectionViewModel> DatabaseConnections { get; }
        ICommand PropertiesButtonCommand { get; }
        ICommand RefreshButtonCommand { get; }
        ICommand RemoveButtonCommand { get; }
        IDatabaseConnectionViewModel SelectedConnection { get; set; }
    }
}
