/*
 * Keeps a vertical colour bar's view model in step with a parameter's display range and with
 * colour bar events from a provider. CreateColorMap is the main entry point. It picks the default
 * or custom path by title, builds a lookup array of segment values ordered from the bottom up,
 * then rebuilds the segment labels and the axis limits. Segment and axis writes are queued onto
 * the dispatcher scheduler, so they land after CreateColorMap returns, while the lookup array is
 * computed at once from the segments present at call time. Provider events are subscribed in the
 * constructor and removed on dispose, and a matching event swaps in a new view model and raises
 * ColorBarChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using ActiproSoftware.Windows.Extensions;
using RENVINIX.Atlas.Api.Core.Presentation;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using ApiPresentationResources = RENVINIX.Atlas.Api.Properties.Resources;
using ApiCommands = RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions;
using System.Reactive.Concurrency;
using RENVINIX.Atlas.Api.Presentation.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.VerticalColorBar
{
    public sealed class ColorBarControlViewModel : DisposableBindableBase, IColorBarControlViewModel
    {
        private readonly IColorBarProvider colorBarProvider;

        private readonly IDialogProvider dialogProvider;

        private readonly IDispatcherSchedulerProvider schedulerProvider;

        private IColorBarViewModel colorBarViewModel;

        public ColorBarControlViewModel(
            IDialogProvider dialogProvider,
            IColorBarProvider colorBarProvider,
            IDispatcherSchedulerProvider schedulerProvider)
        {
            // Each instance gets a fresh identifier. HandleColorBarChanged ignores events tagged
            // with any other owner, and the same identifier is passed to the colour bar dialog.
            OwnerDisplayId = Guid.NewGuid();
            this.dialogProvider = dialogProvider;
            this.colorBarProvider = colorBarProvider;
            this.schedulerProvider = schedulerProvider;

            // With a null provider no events are subscribed, but both commands are still created.
            if (this.colorBarProvider != null)
            {
                this.colorBarProvider.ColorBarChanged += HandleColorBarChanged;
                this.colorBarProvider.ColorBarUpdated += HandleColorBarUpdated;
                this.colorBarProvider.ColorBarRemoved += HandleColorBarRemoved;
            }

            ShowColorBarDialogCommand = new ApiCommands.DelegateCommand(ExecuteShowColorBarCommand);
            ToggleSegmentVisibility = new ApiCommands.DelegateCommand<IColorBarSegmentViewModel>(ExecuteToggleSegmentVisibility);
        }

        public event EventHandler<string> ColorBarChanged;

        public event EventHandler SegmentVisibilityChanged;

        public IColorBarViewModel ColorBarViewModel
        {
            get => colorBarViewModel;
            private set
            {
                SetProperty(ref colorBarViewModel, value);
            }
        }
        public Guid OwnerDisplayId { get; }

        /// <summary>
        /// This is zero when there is no view model or no segment collection, so the loops that use
        /// it do nothing.
        /// </summary>
        public int SegmentCount => ColorBarViewModel?.Segments?.Count ?? 0;

        public ICommand ShowColorBarDialogCommand { get; }

        public ICommand ToggleSegmentVisibility { get; }

        public void Clear()
        {
            // Passing null makes SetSegments only clear the existing segments, on the dispatcher.
            SetSegments(null);
        }

        /// <summary>
        /// Create colour map and update the colour bar segments and axis min/max values.
        /// </summary>
        public double[] CreateColorMap(IParameterController parameterController)
        {
            double[] lookupMap;

            // The path is chosen by title alone. Only the bar whose title equals the default
            // resource name gets evenly spaced values derived from the display range; every other
            // bar keeps its segments' own values.
            if (IsDefaultColorBar(ColorBarViewModel?.Title))
            {
                // Only default colour map supports segments without values.
                double segmentValueRange = GetSegmentValueRange(parameterController);
                // The lookup array is built before the queued segment rebuild runs, so it reflects
                // the segment count at call time.
                lookupMap = CreateDefaultLookupMap(parameterController.DisplayMinimum, segmentValueRange);
                CreateDefaultColorBar(parameterController, segmentValueRange);
            }
            else
            {
                lookupMap = CreateCustomLookupMap();
                CreateCustomColorBar(parameterController);
            }

            return lookupMap;
        }

        /// <summary>
        /// Get the media colour of the segment at the index, counted from the bottom.
        /// Hidden segments and indexes out of range give a transparent colour.
        /// </summary>
        public Color GetSegmentColor(IColorBarViewModel viewModel, int index)
        {
            // Segments are stored top first, because the builders insert at index 0, so an index
            // counted from the bottom maps to segmentCount - index - 1. With 5 segments, index 0
            // reads Segments[4] and index 4 reads Segments[0].
            int segmentCount = viewModel.Segments.Count;
            // The bounds are tested before the hidden flag, so the element access never runs out
            // of range.
            if (index < 0 || index >= segmentCount || viewModel.Segments[(segmentCount - index) - 1].IsHidden)
            {
                return Colors.Transparent;
            }

            return viewModel.Segments[(segmentCount - index) - 1].Color.ToMediaColor();
        }

        //used to get view model for mouse over events
        public void SetColorBarViewModel(IColorBarViewModel viewModel)
        {
            ColorBarViewModel = viewModel;
        }

        protected override void OnDisposeManagedResources()
        {
            colorBarProvider.ColorBarChanged -= HandleColorBarChanged;
            colorBarProvider.ColorBarUpdated -= HandleColorBarUpdated;
            colorBarProvider.ColorBarRemoved -= HandleColorBarRemoved;
        }

        /// <summary>
        /// The custom colour map can contain out of order values. 
        /// No colours are transparent, and hidden, because we don't know
        /// what values they correspond to.
        /// </summary>
        private void CreateCustomColorBar(IParameterController parameterController)
        {
            // The index i walks the model segments from the bottom, and Insert(0, ...) places each
            // new one above the last, so the finished list is top first.
            int segmentCount = SegmentCount;
            string units = parameterController.Units;
            List<IColorBarSegmentViewModel> segmentViewModels = new List<IColorBarSegmentViewModel>(segmentCount);

            for (int i = 0; i < segmentCount; i++)
            {
                double value = GetSegmentModelValue(i);
                string valueText = parameterController.FormatValue(value);
                // Units are appended after a space only when present, e.g. value text "2.5" with
                // units "m" gives "2.5 m".
                string text = String.IsNullOrEmpty(units) ? valueText : valueText + " " + units;
                VerticalAlignment alignment = GetSegmentAlignment(i);
                var segmentViewModel = new ColorBarSegmentViewModel(GetSegmentModelColor(i), text, alignment);

                segmentViewModels.Insert(0, segmentViewModel);
            }

            SetSegments(segmentViewModels);
            // The axis labels come from the display range, not from the first and last segment
            // values.
            SetAxisMinMaxValues(parameterController);
        }

        /// <summary>
        /// This is not used when rendering. It's used for finding the highest 
        /// current frame beneath the cursor. Colours are skipped so we don't
        /// have to check hidden segments and transparent segments.
        /// Values are not sorted here, so the caller will fail if the values
        /// aren't sorted in the colour map.
        /// 
        /// Custom colour bar values are not regular, so the caller has to apply 
        /// alternative logic and use this.
        /// </summary>
        private double[] CreateCustomLookupMap()
        {
            if (ColorBarViewModel == null || ColorBarViewModel.Segments == null)
            {
                // Returns an empty array rather than null when there is nothing to read.
                return new double[0];
            }

            // Segments are held top first, so Reverse gives values ordered from the bottom segment
            // upward, the same order as the default lookup map.
            return this.ColorBarViewModel.Segments.Select(x => x.Value).Reverse().ToArray();
        }

        private void CreateDefaultColorBar(IParameterController parameterController, double segmentValueRange)
        {
            int segmentCount = SegmentCount;
            string units = parameterController.Units;
            List<IColorBarSegmentViewModel> segmentViewModels = new List<IColorBarSegmentViewModel>(segmentCount);
            // Labels start at DisplayMinimum and grow by segmentValueRange per step. With minimum
            // 0, maximum 100 and 4 segments the labels are 0, 25, 50 and 75, and after the inserts
            // at index 0 the top segment shows 75.
            double value = parameterController.DisplayMinimum;

            for (int i = 0; i < segmentCount; i++)
            {
                string valueText = parameterController.FormatValue(value);
                string text = String.IsNullOrEmpty(units) ? valueText : valueText + " " + units;
                // No alignment is passed, so these segments take the constructor's Top default.
                var segmentViewModel = new ColorBarSegmentViewModel(GetSegmentModelColor(i), text);

                segmentViewModels.Insert(0, segmentViewModel);
                value += segmentValueRange;
            }

            SetSegments(segmentViewModels);
            SetAxisMinMaxValues(parameterController);
        }

        /// <summary>
        /// This is not used when rendering. It's used for finding the highest 
        /// current frame beneath the cursor. Transparent/hidden colours are included
        /// because the map is generated with for predfined values independent of the
        /// colour bar.
        /// </summary>
        private double[] CreateDefaultLookupMap(double startValue, double valueRange)
        {
            int segmentCount = SegmentCount;
            double value = startValue;
            // Uses the same stepping as CreateDefaultColorBar but keeps bottom-first order, so the
            // 0 to 100, 4-segment case gives [0, 25, 50, 75].
            double[] lookupMap = new double[segmentCount];

            for (int i = 0; i < segmentCount; i++)
            {
                lookupMap[i] = value;
                value += valueRange;
            }

            return lookupMap;
        }

        private void ExecuteShowColorBarCommand()
        {
            if (ColorBarViewModel != null)
            {
                // Does nothing until a view model has been set.
                dialogProvider.ShowColorBarDialog(OwnerDisplayId, ColorBarViewModel);
            }
        }

        private void ExecuteToggleSegmentVisibility(IColorBarSegmentViewModel viewModel)
        {
            int segmentCount = SegmentCount;
            var segments = ColorBarViewModel.Segments;
            // The provider's stored model supplies a segment's original colour when it is shown
            // again. Its segments are read with the same index i as the view model's.
            var colorBarModel = colorBarProvider.GetColorBarModel(ColorBarViewModel.Title);

            for (int i = 0; i < segmentCount; i++)
            {
                // Segments are matched by Identifier, a GUID made for each segment view model, so
                // two segments with the same colour or text are told apart. Only the first match
                // is toggled.
                if (segments[i].Identifier == viewModel.Identifier)
                {
                    if (segments[i].IsHidden)
                    {
                        segments[i].IsHidden = false;
                        segments[i].Color = colorBarModel.Segments[i].Color;
                    }
                    else
                    {
                        segments[i].IsHidden = true;
                        // Hiding both sets the flag and swaps the colour for transparent, so
                        // GetSegmentColor reports transparent through IsHidden.
                        segments[i].Color = AtlasColors.Transparent;
                    }

                    // Raised once per toggle, after the colour has changed.
                    SegmentVisibilityChanged?.Invoke(this, EventArgs.Empty);
                    break;
                }
            }
        }

        private VerticalAlignment GetSegmentAlignment(int index)
        {
            return ColorBarViewModel.Segments.GetSegmentAlignment(index);
        }

        private AtlasColor GetSegmentModelColor(int index)
        {
            return ColorBarViewModel.Segments.GetSegmentColor(index);
        }

        private double GetSegmentModelValue(int index)
        {
            return ColorBarViewModel.Segments.GetSegmentValue(index);
        }

        private double GetSegmentValueRange(IParameterControllerProperties parameterController)
        {
            double range = parameterController.DisplayMaximum - parameterController.DisplayMinimum;
            // Divides the display span evenly by the current segment count, e.g. (100 - 0) / 4 =
            // 25.
            return range / SegmentCount;
        }

        private void HandleColorBarChanged(object sender, ColorBarChangedEventArgs args)
        {
            // Ignores events for another display and events naming the bar already shown, so
            // selecting the same bar again does not rebuild it.
            if (args.OwnerDisplayId != OwnerDisplayId || ColorBarViewModel?.Title?.Equals(args.ColorBarTitle) == true)
            {
                return;
            }

            // Both the replacement and the event run on the dispatcher, in that order, so
            // listeners see the new ColorBarViewModel.
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                ColorBarViewModel = new ColorBarViewModel(args.ColorBarTitle);
                ColorBarChanged?.Invoke(this, args.ColorBarTitle);
            });
        }

        private void HandleColorBarRemoved(object sender, ColorBarRemovedEventArgs args)
        {
            // The negated nullable comparison returns only when a title exists and differs from
            // the removed one. With no view model or no title the result is null, the test is
            // false, and the replacement still runs.
            if (!colorBarViewModel?.Title?.Equals(args.OldColorBarTitle) == true)
            {
                return;
            }

            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                // The removed bar is replaced by the new title the event carries, and listeners
                // get that new title through ColorBarChanged.
                ColorBarViewModel = new ColorBarViewModel(args.NewColorBarTitle);
                ColorBarChanged?.Invoke(this, args.NewColorBarTitle);
            });
        }

        private void HandleColorBarUpdated(object sender, ColorBarUpdatedEventArgs args)
        {
            // Uses the same test as the removal handler. A matching update builds a new view model
            // under the same title rather than editing the current one.
            if (!colorBarViewModel?.Title?.Equals(args.ColorBarTitle) == true)
            {
                return;
            }

            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                ColorBarViewModel = new ColorBarViewModel(args.ColorBarTitle);
                ColorBarChanged?.Invoke(this, args.ColorBarTitle);
            });
        }

        private bool IsDefaultColorBar(string title)
        {
            // Uses ordinary string equality with the resource name, so a null title is not treated
            // as the default.
            return title == ApiPresentationResources.DefaultColorBarName;
        }

        private void SetAxisMinMaxValues(IParameterController parameterController)
        {
            // Labels are formatted on the calling thread. With a null controller every value and
            // text is null, and the axis values then fall back to 0.0.
            string units = parameterController?.Units;
            double? minValue = parameterController?.DisplayMinimum;
            string minValueText = parameterController?.FormatValue(minValue);
            minValueText = String.IsNullOrEmpty(units) ? minValueText : minValueText + " " + units;
            double? maxValue = parameterController?.DisplayMaximum;
            string maxValueText = parameterController?.FormatValue(maxValue);
            maxValueText = String.IsNullOrEmpty(units) ? maxValueText : maxValueText + " " + units;

            // Scheduler necessary because the parameter controller is often updated off thread.
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                // Runs later on the dispatcher, so the view model may have been replaced by then,
                // and a null view model here is skipped.
                if (ColorBarViewModel == null)
                {
                    return;
                }

                // minValue and maxValue are nullable only because of the null-conditional reads
                // above.
                ColorBarViewModel.AxisMinValue = minValue ?? 0.0;
                ColorBarViewModel.AxisMinValueLabel = minValueText;
                ColorBarViewModel.AxisMaxValue = maxValue ?? 0.0;
                ColorBarViewModel.AxisMaxValueLabel = maxValueText;
            });
        }

        private void SetSegments(IEnumerable<IColorBarSegmentViewModel> segments)
        {
            // Scheduler necessary because the parameter controller is often updated off thread.
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                // Clearing and adding happen in one dispatcher action, so the old and new segments
                // are never both present. Null segments leave the bar empty.
                ColorBarViewModel?.Segments?.Clear();

                if (segments != null)
                {
                    ColorBarViewModel?.Segments?.AddRange(segments);
                }
            });
        }
    }
}
