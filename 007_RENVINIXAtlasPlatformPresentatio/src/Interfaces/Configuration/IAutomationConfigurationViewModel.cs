/*
 * Disposable, change-notifying view model for automation settings, exposing a read-write HTTP port
 * number.
 */
using System;
using System.ComponentModel;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration
{
    internal interface IAutomationConfigurationViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        int HttpPortNumber { get; set; }
    }
}
