using System;
using System.ComponentModel;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs;

/// <summary>
/// Defines the view model for <see cref="ResetParameterModelDialogWindow"/>.
/// </summary>
public interface IResetParameterModelViewModel : IDisposable, INotifyPropertyChanged, IWindowLayout
{
    /// <summary>
    /// Called while the dialog window is closing; its bool result is the closing decision the
    /// window acts on.
    /// </summary>
    bool OnClosing();
}
