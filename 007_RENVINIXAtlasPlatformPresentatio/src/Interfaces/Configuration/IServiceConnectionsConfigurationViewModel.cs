/*
 * Disposable, change-notifying view model for service connection settings, holding a read-write
 * authorization port number.
 */
using System; 
using System.ComponentModel;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration
{
    internal interface IServiceConnectionsConfigurationViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        int AuthorizationPort { get; set; }
    }
}
