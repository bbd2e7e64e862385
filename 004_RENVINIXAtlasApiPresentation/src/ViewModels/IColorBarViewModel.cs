/*
 * Declares a colour bar view model holding axis bounds and labels, dirty and selected flags, a
 * title, a ColorBarType and an observable collection of segment view models.
 */
using System.Collections.ObjectModel;
using System.Windows;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
  public interface IColorBarViewModel
  {
    string AxisLabel { get; set; }
    double AxisMaxValue { get; set; }
    string AxisMaxValueLabel { get; set; }
    /// <summary>
    /// Both axis label visibilities are nullable, so they can also hold no value.
    /// </summary>
    Visibility? AxisMaxValueVisibility { get; set; }
    double AxisMinValue { get; set; }
    string AxisMinValueLabel { get; set; }
    Visibility? AxisMinValueVisibility { get; set; }
    bool IsDirty { get; set; }
    bool IsSelected { get; set; }
    ObservableCollection<IColorBarSegmentViewModel> Segments { get; set; }
    string Title { get; set; }
    ColorBarType Type { get; set; }
    /// <summary>
    /// Returns the segments as a ColorBarSegmentModel array.
    /// </summary>
    ColorBarSegmentModel[] GetSegmentModelArray();
  }
}
