/*
 * Backs a dialog for editing a list of color bars: choosing a bar, resizing its segment list,
 * picking segment colors, blending or resetting colors, spacing segment values evenly, adding and
 * deleting bars, and saving through the color bar provider. The constructor creates the commands
 * and loads the bars. SetActiveColorBar then records the title the owning display uses and selects
 * the matching bar. Selecting a bar clears the selected segment, syncs ItemCount to its segment
 * count and refreshes each bar's IsSelected flag. IsDirty combines a changed selection, per-bar
 * dirty flags and a pending deletion. ApplyChanges saves only when dirty and makes the current
 * selection the new active title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.VerticalColorBar;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal sealed class ColorBarDialogViewModel : MessageDialogViewModelBase, IColorBarDialogViewModel
    {
        private readonly IColorBarProvider colorBarProvider;
        private readonly IDialogProvider dialogProvider;
        /// <summary>
        /// Title of the bar the owning display currently uses; IsDirty compares the selection
        /// against it, ApplyChanges passes it to the save as the previous title and then replaces
        /// it.
        /// </summary>
        private string activeDisplayColorBarTitle;
        /// <summary>
        /// Set by a delete and cleared only by ApplyChanges, so the dialog stays dirty after a
        /// delete even when no remaining bar reports itself dirty.
        /// </summary>
        private bool hasRemovedColorBar;
        private int itemCount;
        private IColorBarViewModel selectedColorBar;
        private IColorBarSegmentViewModel selectedSegment;
        private bool showDropDown;
        /// <summary>
        /// Color given to segments appended through ItemCount, and the color SelectedColor reports
        /// while no segment is selected.
        /// </summary>
        private static readonly AtlasColor NewSegmentColor = new AtlasColor(255, 25, 25, 25);

        public ColorBarDialogViewModel(IColorBarProvider colorBarProvider, IDialogProvider dialogProvider)
        {
            this.colorBarProvider = colorBarProvider;
            this.dialogProvider = dialogProvider;
            InitialiseCommands();
            // ColorBarViewModels is only assigned here, so IsDirty, SetActiveColorBar and the
            // commands all rely on this call; a null provider or null list gives an empty
            // collection.
            InitialiseColorBars();
        }

        public ICommand ApplyButtonCommand { get; private set; }
        /// <summary>
        /// Falls back to an empty array when the provider is null or returns null, so bindings
        /// never receive null.
        /// </summary>
        public System.Windows.Media.Color[] AvailableColors => colorBarProvider?.GetAtlasSystemColorsRef ?? Array.Empty<System.Windows.Media.Color>();
        public ICommand BlendColorsButtonCommand { get; private set; }
        public ICommand ChangeColorButtonCommand { get; private set; }
        public ICommand ChangeSelectedSegmentCommand { get; private set; }
        public ICommand DefaultColorsButtonCommand { get; private set; }
        public ICommand DeleteColorBarButtonCommand { get; private set; }
        public ICommand DistributeButtonCommand { get; private set; }
        public ObservableCollection<IColorBarViewModel> ColorBarViewModels { get; private set; }
        /// <summary>
        /// string.Equals here is ordinal and case-sensitive, unlike the case-insensitive duplicate
        /// check used when naming a new bar.
        /// </summary>
        public bool IsDefaultColorBarSelected => SelectedColorBar?.Title?.Equals(RENVINIX.Atlas.Api.Properties.Resources.DefaultColorBarName) == true;

        public bool IsDirty
        {
            get
            {
                // With no selection the null-conditional yields null, which is not false, so only
                // the per-bar flags and the removal flag decide; e.g. selecting "B" while the
                // display uses "A" is dirty even if no bar changed.
                if (selectedColorBar?.Title.Equals(activeDisplayColorBarTitle) == false || ColorBarViewModels.Any(model => model.IsDirty))
                {
                    return true;
                }

                return hasRemovedColorBar;
            }
        }

        public int ItemCount
        {
            get => itemCount;
            set
            {
                // Stops when SetProperty reports no change, or when there is no bar or segment
                // list to resize.
                if (!SetProperty(ref itemCount, value) || SelectedColorBar?.Segments == null)
                {
                    return;
                }

                // Both branches replace Segments with a new collection; e.g. 5 segments and value
                // 3 keeps indexes 0 to 2, while value 7 appends two NewSegmentColor segments.
                if (value < SelectedColorBar.Segments.Count)
                {
                    RemoveSegments(value);
                }
                else if (value > selectedColorBar.Segments.Count)
                {
                    AddSegments(value);
                }
            }
        }

        public ICommand NewColorBarButtonCommand { get; private set; }
        public ICommand OkButtonCommand { get; private set; }
        public Guid OwnerDisplayId { get; set; }
        public IWindow OwnerWindow { get; set; }

        public System.Windows.Media.Color SelectedColor
        {
            //use the model value and convert it back to a media color to display it
            get => SelectedSegment?.Color.ToMediaColor() ?? NewSegmentColor.ToMediaColor();
            // No segment selected, or the same color picked again, leaves everything unchanged and
            // raises no notification.
            set
            {
                //have to use atlascolor for the model value
                var pickedColor = value.ToAtlasColor();
                if (SelectedSegment == null || SelectedSegment.Color.Equals(pickedColor))
                {
                    return;
                }

                //also updating the viewmodel is needed
                SelectedSegment.Color = pickedColor;
                // The value lives on the segment rather than in a field here, so the change is
                // announced explicitly.
                NotifyPropertyChanged(nameof(SelectedColor));
            }
        }

        public IColorBarViewModel SelectedColorBar
        {
            get => selectedColorBar;
            set
            {
                if (!SetProperty(ref selectedColorBar, value))
                {
                    return;
                }

                // Clearing the segment first detaches the change handler from a segment of the
                // previous bar.
                SelectedSegment = null;
                // The count now equals the new bar's segment count, so the ItemCount setter adds
                // or removes nothing; it only updates the bound number.
                ItemCount = value?.Segments?.Count ?? 0;
                UpdateColorBarsSelection();
                NotifyPropertyChanged(nameof(SelectedColorBarType));
                NotifyPropertyChanged(nameof(IsDefaultColorBarSelected));
            }
        }

        public ColorBarType SelectedColorBarType
        {
            // Falls back to the enum's default value while no bar is selected.
            get => SelectedColorBar?.Type ?? default;
            set
            {
                if (SelectedColorBar == null || SelectedColorBar.Type == value)
                {
                    return;
                }

                SelectedColorBar.Type = value;
                NotifyPropertyChanged(nameof(SelectedColorBarType));
            }
        }

        public IColorBarSegmentViewModel SelectedSegment
        {
            get => selectedSegment;
            set
            {
                // The handler is detached before the field changes so that at most one segment
                // marks the bar dirty at a time.
                if (SelectedSegment != null)
                {
                    SelectedSegment.PropertyChanged -= SelectedSegmentPropertyChanged;
                }

                // The result is ignored: even when the same segment is set again it was detached
                // above and is re-attached below, leaving one subscription.
                SetProperty(ref selectedSegment, value);

                if (SelectedSegment != null)
                {
                    SelectedSegment.PropertyChanged += SelectedSegmentPropertyChanged;
                    // Goes through the SelectedColor setter, which only writes back and notifies
                    // when the converted color differs from the segment's own.
                    SelectedColor = selectedSegment.Color.ToMediaColor();
                }
            }
        }

        public bool ShowDropDown
        {
            get => showDropDown;
            set => SetProperty(ref showDropDown, value);
        }

        public void SetActiveColorBar(string colorBarTitle)
        {
            var title = colorBarTitle;
            // A null or empty title means the display uses the default bar.
            if (string.IsNullOrEmpty(colorBarTitle))
            {
                title = RENVINIX.Atlas.Api.Properties.Resources.DefaultColorBarName;
            }

            activeDisplayColorBarTitle = title;
            // When no bar has this title, SelectedColorBar becomes null and ItemCount becomes 0.
            SelectedColorBar = ColorBarViewModels.FirstOrDefault(x => x.Title == title);
        }

        protected override void ExecuteCancelButtonCommand(IWindow window)
        {
            // When nothing changed the dialog closes straight away; otherwise Cancel keeps it
            // open, Yes saves then closes, and No closes without saving.
            if (IsDirty)
            {
                var dialogResult = dialogProvider.ShowYesNoCancelMessageBox(Properties.PresentationResources.ColorBarUnsavedChangesText, null);
                switch (dialogResult)
                {
                    case DialogResult.Cancel:
                        return;

                    case DialogResult.Yes:
                        ApplyChanges();
                        break;
                }
            }

            base.ExecuteCancelButtonCommand(window);
        }

        private void AddSegments(int value)
        {
            // The existing segments are copied into a new collection and appended to there, so the
            // bar receives a replacement Segments collection rather than in-place additions.
            var segments = new ObservableCollection<IColorBarSegmentViewModel>(SelectedColorBar.Segments);
            // e.g. 3 existing segments and value 5 gives 2 new segments.
            var itemsToAdd = value - SelectedColorBar.Segments.Count;
            for (var i = 0; i < itemsToAdd; i++)
            {
                segments.Add(new ColorBarSegmentViewModel(NewSegmentColor));
            }

            SelectedColorBar.Segments = segments;
        }

        private void ApplyChanges()
        {
            if (!IsDirty)
            {
                return;
            }

            // Saves every bar, the owning display id, the selected title (or the default name when
            // nothing is selected) and the previously active title.
            colorBarProvider?.SaveColorBarsToWorkbook(ColorBarViewModels.ToList(), OwnerDisplayId, 
                selectedColorBar?.Title ?? RENVINIX.Atlas.Api.Properties.Resources.DefaultColorBarName, activeDisplayColorBarTitle);
           
            // The saved selection becomes the active title, so IsDirty's title check passes until
            // the selection changes again; per-bar dirty flags are not reset here.
            activeDisplayColorBarTitle = SelectedColorBar.Title;
            hasRemovedColorBar = false;
        }

        private bool CanExecuteChangeSelectedSegmentCommand(IColorBarSegmentViewModel segment)
        {
            return segment != null;
        }

        private bool CanExecuteDeleteColorBarButtonCommand(IWindow owner)
        {
            // The default bar can never be deleted.
            return selectedColorBar != null && !IsDefaultColorBarSelected;
        }

        private bool CanExecuteDistributeButtonCommand()
        {
            // Interior segments exist only above two; with no bar the lifted comparison is false.
            return SelectedColorBar?.Segments?.Count > 2;
        }

        private void ExecuteApplyButtonCommand()
        {
            ApplyChanges();
        }

        private void ExecuteBlendColorsButtonCommand()
        {
            var endColor = SelectedColorBar.Segments.Last().Color;
            var startColor = SelectedColorBar.Segments.First().Color;

            // When both ends share a value every interior segment gets the start color, because
            // blendedColor keeps its initial value.
            var useColorBlending = startColor.Value != endColor.Value;

            var segmentItemCount = SelectedColorBar.Segments.Count;
            var blendedColor = startColor.ToMediaColor();
            //start from secondIndex and stop before last item
            for (var i = 1; i < segmentItemCount - 1; i++)
            {
                if (useColorBlending)
                {
                    var colorFraction = i / (double)segmentItemCount;
                    blendedColor = colorBarProvider.GetBlendedColor(endColor, startColor, colorFraction);   
                }

                //avoid back iteration here, simply index the selectedColorBar's segments
                SelectedColorBar.Segments[segmentItemCount - i - 1].Color = blendedColor.ToAtlasColor();
            }
        }

        private void ExecuteChangeColorButtonCommand()
        {
            ShowDropDown = true;
        }

        private void ExecuteChangeSelectedSegmentCommand(IColorBarSegmentViewModel segment)
        {
            SelectedSegment = segment;
        }

        private void ExecuteDefaultColorsButtonCommand()
        {
            // Every segment, ends included, gets a color from an integer percentage; e.g. 4
            // segments: index 3 gets 0, index 2 gets 25, index 1 gets 50, index 0 gets 75.
            var itemCount = SelectedColorBar.Segments.Count;
            for (var i = 0; i < itemCount; i++)
            {
                var colorFraction = (int)(i / (double)itemCount * 100);
                var blendedColor = colorBarProvider.GetBlendedColor(colorFraction);

                SelectedColorBar.Segments[itemCount - i - 1].Color = blendedColor.ToAtlasColor();
            }
        }

        private void ExecuteDeleteColorBarButtonCommand(IWindow owner)
        {
            var dialogResult = dialogProvider.ShowYesNoMessageBox(Properties.PresentationResources.ColorBarDeleteConfirmText, owner);
            if (dialogResult != DialogResult.Yes)
            {
                return;
            }

            // Kept before SetActiveColorBar switches the selection and the active title to the
            // default bar, which is why the removal happens afterwards.
            var colorBarToRemove = selectedColorBar;
            SetActiveColorBar(RENVINIX.Atlas.Api.Properties.Resources.DefaultColorBarName);
            ColorBarViewModels.Remove(colorBarToRemove);

            hasRemovedColorBar = true;
        }

        private void ExecuteDistributeButtonCommand()
        {
            var firstItem = SelectedColorBar.Segments.First();
            var lastItem = SelectedColorBar.Segments.Last();
            var firstItemValueCopy = firstItem.Value;
            var lastItemValueCopy = lastItem.Value;

            // The first segment must hold the highest value and the last the lowest; otherwise an
            // error is shown and nothing changes.
            if (lastItemValueCopy >= firstItemValueCopy)
            {
                dialogProvider.ShowErrorMessageBox(Properties.PresentationResources.ColorBarCannotDistributeText, null, null, false);
                return;
            }

            var formatNum1 = firstItem.DecimalPlaces;
            var formatNum2 = lastItem.DecimalPlaces;
            // Both ends and all interior labels are formatted with the larger of the two ends'
            // decimal place counts.
            var maxPlaces = formatNum1 > formatNum2 ? formatNum1 : formatNum2;

            //algorithm is to simply divide the range of values by ItemCount - 1 and assign each item
            var segmentItemCount = SelectedColorBar.Segments.Count;
            // ItemCount mirrors the segment count; e.g. first 100, last 0 and 5 segments gives an
            // increment of 25.
            var increment = (firstItemValueCopy - lastItemValueCopy) / (ItemCount - 1);
            var nextValue = lastItemValueCopy + increment;

            //start from secondIndex and stop before last item
            for (var i = 1; i < segmentItemCount - 1; i++)
            {
                //don't forget one less index item here on SelectedColorBar.Items
                SelectedColorBar.Segments[segmentItemCount - i - 1].Text = nextValue.ToString($"N{maxPlaces}");
                nextValue += increment;
            }

            firstItem.Text = firstItemValueCopy.ToString($"N{maxPlaces}");
            lastItem.Text = lastItemValueCopy.ToString($"N{maxPlaces}");

            // The axis maximum sits one increment above the first value (125 in the example),
            // while the minimum is taken from the last segment.
            var newMaxValue = firstItemValueCopy + increment;
            SelectedColorBar.AxisMaxValue = newMaxValue;
            SelectedColorBar.AxisMaxValueLabel = newMaxValue.ToString($"N{maxPlaces}");

            SelectedColorBar.AxisMinValue = lastItem.Value;
            SelectedColorBar.AxisMinValueLabel = lastItem.Text;
        }

        private void ExecuteNewColorBarButtonCommand(IWindow owner)
        {
            var name = dialogProvider.ShowInputLabelDialog(owner, Properties.PresentationResources.ColorBarEnterNameText, Properties.PresentationResources.ColorBarEnterNameTitle);
            // A cancelled or blank name adds nothing.
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            // Names are compared case-insensitively, so "Heat" and "heat" cannot both exist.
            if (ColorBarViewModels.Any(item => item.Title.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                dialogProvider.ShowErrorMessageBox(Properties.PresentationResources.ColorBarNameAlreadyUsedText, null, null, false);
                return;
            }

            var newColorLabelViewModel = new ColorBarViewModel(new ColorBarModel(name));
            ColorBarViewModels.Add(newColorLabelViewModel);
            // Selecting the new bar syncs ItemCount to whatever segments the new model starts
            // with.
            SelectedColorBar = newColorLabelViewModel;
        }

        private void ExecuteOkButtonCommand(IWindow window)
        {
            // OK saves when dirty and then always closes with an OK result.
            ApplyChanges();
            CloseWithResult(window, DialogResult.OK);
        }

        private void InitialiseColorBars()
        {
            ColorBarViewModels = new ObservableCollection<IColorBarViewModel>(colorBarProvider?.GetColorBarViewModels ?? new List<IColorBarViewModel>());
        }

        private void InitialiseCommands()
        {
            OkButtonCommand = new DelegateCommand<IWindow>(ExecuteOkButtonCommand);
            ApplyButtonCommand = new DelegateCommand(ExecuteApplyButtonCommand);
            NewColorBarButtonCommand = new DelegateCommand<IWindow>(ExecuteNewColorBarButtonCommand);
            DeleteColorBarButtonCommand = new DelegateCommand<IWindow>(ExecuteDeleteColorBarButtonCommand, CanExecuteDeleteColorBarButtonCommand);
            ChangeColorButtonCommand = new DelegateCommand(ExecuteChangeColorButtonCommand);
            ChangeSelectedSegmentCommand = new DelegateCommand<IColorBarSegmentViewModel>(ExecuteChangeSelectedSegmentCommand, CanExecuteChangeSelectedSegmentCommand);
            DefaultColorsButtonCommand = new DelegateCommand(ExecuteDefaultColorsButtonCommand);
            BlendColorsButtonCommand = new DelegateCommand(ExecuteBlendColorsButtonCommand);
            DistributeButtonCommand = new DelegateCommand(ExecuteDistributeButtonCommand, CanExecuteDistributeButtonCommand);
        }

        private void RemoveSegments(int value)
        {
            // Keeps the first value segments in order and drops the rest.
            var itemsToKeep = new List<IColorBarSegmentViewModel>(value);
            for (var i = 0; i < value; i++)
            {
                itemsToKeep.Add(SelectedColorBar.Segments[i]);
            }

            SelectedColorBar.Segments = new ObservableCollection<IColorBarSegmentViewModel>(itemsToKeep);
        }

        private void SelectedSegmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the selected segment marks the selected bar dirty; the
            // handler is attached only while a segment is selected.
            selectedColorBar.IsDirty = true;
        }

        private void UpdateColorBarsSelection()
        {
            foreach (var colorBar in ColorBarViewModels)
            {
                // IsDirty is read before and written back after setting IsSelected, so a selection
                // change alone never alters a bar's dirty state.
                var isDirty = colorBar.IsDirty;
                colorBar.IsSelected = colorBar.Equals(SelectedColorBar);
                colorBar.IsDirty = isDirty;
            }
        }
    }
}
