/*
 * Disposable, change-notifying status bar view model with a settable message, command and window
 * state brush. A generic subscribe call accepts any signal type carrying status message details.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Status;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.StatusBar
{
    public interface IStatusBarViewModel : IDisposable, INotifyPropertyChanged
    {
        string StatusMessage { get; set; }
        ICommand StatusMessageCommand { get; set; }
        SolidColorBrush WindowStateColor { get; set; }
        void SubscribeToSignal<TSignal>() where TSignal : ISignal<IStatusMessageDetails>;
    }
}
