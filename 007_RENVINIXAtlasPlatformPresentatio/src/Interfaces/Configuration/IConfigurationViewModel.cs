/*
 * Configuration editor view model with cancel and save commands and a write-only parent window. It
 * can initialise, reload the configuration or undo configuration changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration
{
    internal interface IConfigurationViewModel : IDisposable, INotifyPropertyChanged
    {
        IWindow ParentWindow { set; }

        ICommand CancelCommand { get; }
        ICommand SaveCommand { get; }

        void Initialise();
        void ReloadConfig();
        void UndoConfigChanges();
    }
}
