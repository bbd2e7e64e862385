/*
 * Declares a property-change-notifying segment of a colour bar. Each segment has a Guid
 * identifier, a colour, a read-only stroke colour, text, a numeric value, decimal places,
 * visibility flags and a vertical alignment.
 */
using System;
using System.ComponentModel;
using System.Windows;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
  public interface IColorBarSegmentViewModel : INotifyPropertyChanged
  {
    AtlasColor Color { get; set; }
    int DecimalPlaces { get; }
    Guid Identifier { get; }
    bool IsAxisLabelVisible { get; set; }
    bool IsHidden { get; set; }
    AtlasColor StrokeColor { get; }
    string Text { get; set; }
    double Value { get; set; }
    VerticalAlignment VerticalAlignment { get; set; }
    /// <summary>
    /// This method derives the alignment from a ColorBarType, while the VerticalAlignment property
    /// above can also be set directly.
    /// </summary>
    void SetVerticalAlignment(ColorBarType type);
  }
}
