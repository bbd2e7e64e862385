/*
 * Holds the colour bar view model for an owning display and builds a double array colour map from
 * a parameter controller. It returns a segment colour by index, can be cleared, and declares
 * events for colour bar and segment visibility changes.
 */
using System;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    public interface IColorBarControlViewModel
    {
        event EventHandler<string> ColorBarChanged;
        event EventHandler SegmentVisibilityChanged;
        IColorBarViewModel ColorBarViewModel { get; }
        Guid OwnerDisplayId { get; }
        void Clear();
        double[] CreateColorMap(IParameterController parameterController);
        Color GetSegmentColor(IColorBarViewModel colorBarViewModel, int index);
        void SetColorBarViewModel(IColorBarViewModel viewModel);
    }
}
