/*
 * Disposable, change-notifying view model for one extra parameter, a read-write string key and
 * value.
 */
using System;
using System.ComponentModel;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IExtraParameterViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        string Key { get; set; }
        string Value { get; set; }
    }
}
