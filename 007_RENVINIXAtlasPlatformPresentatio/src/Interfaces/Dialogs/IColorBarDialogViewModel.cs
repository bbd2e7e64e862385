/*
 * Message dialog view model for editing colour bars. It holds an observable collection of colour
 * bar view models with a selected bar, type, segment and colour, plus a fixed set of available
 * colours. Commands cover apply, OK, new, delete, default colours, blending, distributing,
 * changing a colour and changing the selected segment.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    internal interface IColorBarDialogViewModel : IMessageDialogViewModel
    {
        ICommand ApplyButtonCommand { get; }
        ICommand BlendColorsButtonCommand { get; }
        ICommand ChangeColorButtonCommand { get; }
        ICommand ChangeSelectedSegmentCommand { get; }
        ObservableCollection<IColorBarViewModel> ColorBarViewModels { get; }
        ICommand DefaultColorsButtonCommand { get; }
        ICommand DeleteColorBarButtonCommand { get; }
        ICommand DistributeButtonCommand { get; }
        bool IsDefaultColorBarSelected { get; }
        int ItemCount { get; set; }
        ICommand NewColorBarButtonCommand { get; }
        ICommand OkButtonCommand { get; }
        /// <summary>
        /// Owner display id and owner window are both settable, so the caller can attach the dialog
        /// to a display and a parent window.
        /// </summary>
        Guid OwnerDisplayId { get; set; }
        IWindow OwnerWindow { get; set; }
        Color SelectedColor { get; set; }
        IColorBarViewModel SelectedColorBar { get; set; }
        ColorBarType SelectedColorBarType { get; set; }
        IColorBarSegmentViewModel SelectedSegment { get; set; }
        Color[] AvailableColors { get; }
    }
}
