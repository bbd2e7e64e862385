/*
 * Wraps a ColorBarModel as a bindable view model for a vertical color bar, turning each model
 * segment into a segment view model and raising IsDirty on any edit. Assigning ColorBarModel
 * rebuilds Segments, and the Segments setter moves the collection-changed handler and recomputes
 * segment alignment and min/max label visibility; changing Type recomputes the same derived state.
 * Title, Type and IsSelected read and write the model directly, while the axis values and labels
 * are held only in this class's fields. GetSegmentModelArray copies segment colors and values back
 * into new segment models.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using ActiproSoftware.Windows.Extensions;
using RENVINIX.Atlas.Api.Core.Presentation;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.VerticalColorBar
{
    internal sealed class ColorBarViewModel : BindableBase, IColorBarViewModel
    {
        private string axisLabel;
        private double axisMaxValue;
        private string axisMaxValueLabel;
        private Visibility? axisMaxValueVisibility;
        private double axisMinValue;
        private string axisMinValueLabel;
        private Visibility? axisMinValueVisibility;
        private ColorBarModel colorBarModel;
        private bool isDirty;
        private ObservableCollection<IColorBarSegmentViewModel> segments = new ObservableCollection<IColorBarSegmentViewModel>();

        public ColorBarViewModel(string title)
        {
            // A null title stays null because of the null-conditional Trim.
            ColorBarModel = new ColorBarModel(title?.Trim());
        }

        public ColorBarViewModel(ColorBarModel colorBarModel)
        {
            ColorBarModel = colorBarModel;
        }

        public string AxisLabel
        {
            get => axisLabel;
            set
            {
                // The value is trimmed before SetProperty compares it, so assigning " x " over "x"
                // counts as no change and leaves IsDirty untouched.
                if (SetProperty(ref axisLabel, value.Trim()))
                {
                    IsDirty = true;
                }
            }
        }

        public double AxisMaxValue
        {
            get => axisMaxValue;
            set
            {
                if (SetProperty(ref axisMaxValue, value))
                {
                    // Max-label visibility depends on this value and the first segment, so it must
                    // be recomputed whenever the value changes.
                    UpdateMaxValueVisibility();
                    IsDirty = true;
                }
            }
        }

        public string AxisMaxValueLabel
        {
            get => axisMaxValueLabel;
            set
            {
                if (SetProperty(ref axisMaxValueLabel, value.Trim()))
                {
                    IsDirty = true;
                }
            }
        }

        public Visibility? AxisMaxValueVisibility
        {
            get => axisMaxValueVisibility;
            set
            {
                if (SetProperty(ref axisMaxValueVisibility, value))
                {
                    IsDirty = true;
                }
            }
        }

        public double AxisMinValue
        {
            get => axisMinValue;
            set
            {
                if (SetProperty(ref axisMinValue, value))
                {
                    UpdateMinValueVisibility();
                    IsDirty = true;
                }
            }
        }

        public string AxisMinValueLabel
        {
            get => axisMinValueLabel;
            set
            {
                if (SetProperty(ref axisMinValueLabel, value.Trim()))
                {
                    IsDirty = true;
                }
            }
        }

        public Visibility? AxisMinValueVisibility
        {
            get => axisMinValueVisibility;
            set
            {
                if (SetProperty(ref axisMinValueVisibility, value))
                {
                    IsDirty = true;
                }
            }
        }

        internal ColorBarModel ColorBarModel
        {
            get => colorBarModel;
            set
            {
                if (SetProperty(ref colorBarModel, value))
                {
                    // Replacing the collection through the Segments setter rather than clearing it
                    // moves the CollectionChanged subscription to the new collection before the
                    // segments are added.
                    Segments = new ObservableCollection<IColorBarSegmentViewModel>();
                    if (value?.Segments != null)
                    {
                        // Each segment view model is built with the bar's type taken from the same
                        // model.
                        Segments.AddRange(value.Segments.Select(segment => new ColorBarSegmentViewModel(segment, value.Type)));
                    }
                    // Both constructors go through this setter, so a view model built from a
                    // non-null model starts out dirty.
                    IsDirty = true;
                }
            }
        }

        public bool IsDirty
        {
            get => isDirty;
            set => SetProperty(ref isDirty, value);
        }

        public bool IsSelected
        {
            get => ColorBarModel?.IsActive ?? false;
            set
            {
                if (ColorBarModel != null)
                {
                    ColorBarModel.IsActive = value;
                    // The selection is stored in the model's IsActive. With no model, the
                    // assignment is dropped and no change notification is raised.
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public ObservableCollection<IColorBarSegmentViewModel> Segments
        {
            get => segments;
            set
            {
                if (segments != null)
                {
                    // Detaching from the old collection stops a discarded collection from marking
                    // this view model dirty.
                    Segments.CollectionChanged -= OnSegmentsOnCollectionChanged;
                }
                if (SetProperty(ref segments, value))
                {
                    // Alignment and both label visibilities are recomputed from the new collection
                    // before IsDirty is set.
                    UpdateVerticalAlignment();
                    UpdateMinValueVisibility();
                    UpdateMaxValueVisibility();
                    IsDirty = true;
                    if (segments != null)
                    {
                        Segments.CollectionChanged += OnSegmentsOnCollectionChanged;
                    }
                }
            }
        }

        public string Title
        {
            get => ColorBarModel?.Title ?? string.Empty;
            set
            {
                // With no model, the null-conditional comparison gives null, and null == false is
                // false, so the assignment is ignored.
                if (ColorBarModel?.Title.Equals(value.Trim()) == false)
                {
                    ColorBarModel.Title = value.Trim();
                    IsDirty = true;
                    OnPropertyChanged("Title");
                }
            }
        }

        public ColorBarType Type
        {
            get => ColorBarModel?.Type ?? ColorBarType.AbsolutePos;
            set
            {
                // This uses the same null-model guard as Title. A real type change recomputes
                // alignment and label visibility because both depend on Type.
                if (ColorBarModel?.Type.Equals(value) == false)
                {
                    ColorBarModel.Type = value;
                    UpdateVerticalAlignment();
                    UpdateMinValueVisibility();
                    UpdateMaxValueVisibility();
                    IsDirty = true;
                    OnPropertyChanged("Type");
                }
            }
        }

        public ColorBarSegmentModel[] GetSegmentModelArray()
        {
            var segmentsList = new List<ColorBarSegmentModel>();
            // When there are no segments, the result is an empty array rather than null.
            if (Segments?.Count > 0)
            {
                segmentsList.AddRange(Segments.Select(segment => new ColorBarSegmentModel { Color = segment.Color, Value = segment.Value }));
            }
            return segmentsList.ToArray();
        }

        private void OnSegmentsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
        }

        private void UpdateMaxValueVisibility()
        {
            // The first segment is treated as the top, maximum entry. For AbsolutePos, if
            // axisMaxValue is 100 and the first segment's value is 100, then 100 <= 100 gives
            // Collapsed and that segment shows its own axis label instead. With no segments, the
            // lifted comparison against null is false, so the label stays Visible.
            var maxValueSegment = Segments?.FirstOrDefault();
            if (Type == ColorBarType.AbsolutePos)
            {
                AxisMaxValueVisibility = axisMaxValue <= maxValueSegment?.Value ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                // Other bar types never show the separate max label, so the first segment's own
                // label is made visible.
                AxisMaxValueVisibility = Visibility.Collapsed;
            }
            if (maxValueSegment != null)
            {
                maxValueSegment.IsAxisLabelVisible = AxisMaxValueVisibility == Visibility.Collapsed;
            }
        }

        private void UpdateMinValueVisibility()
        {
            if (Type == ColorBarType.AbsolutePos)
            {
                // The last segment is treated as the minimum. For example, a min of 0 against a
                // last value of 5 gives 0 >= 5, which is false, so the label is Visible. An empty
                // collection also yields Visible.
                AxisMinValueVisibility = axisMinValue >= Segments?.LastOrDefault()?.Value ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                AxisMinValueVisibility = Visibility.Collapsed;
            }
        }

        private void UpdateVerticalAlignment()
        {
            if (Segments?.Count > 0)
            {
                // Segments align to the top for AbsolutePos and to the center for every other
                // type.
                var alignment = Type == ColorBarType.AbsolutePos ? VerticalAlignment.Top : VerticalAlignment.Center;
                foreach (var segment in Segments)
                {
                    segment.VerticalAlignment = alignment;
                }
            }
        }
    }
}
