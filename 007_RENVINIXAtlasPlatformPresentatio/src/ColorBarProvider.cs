/*
 * Keeps the colour bars of the current workbook in step with WPF displays: it lists them, builds
 * view models from them, finds one by title, and writes edited view models back. Writing back
 * raises events that tell displays a bar was removed, updated or newly selected. Workbook reads
 * and writes go through the injected workbook service and are skipped when no workbook is open. It
 * also parses the shared system palette into WPF colours once and blends colours along a
 * white–yellow–red scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.VerticalColorBar;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    internal sealed class ColorBarProvider : IColorBarProvider
    {
        private readonly IWorkbookService workbookService;

        private static readonly Color[] AtlasSystemColorsRef;

        static ColorBarProvider()
        {
            // Runs once before first use; entry i of the array is the parsed value of entry i of
            // the ordered palette, so callers can pair the two by position.
            AtlasSystemColorsRef = new Color[AtlasColors.AtlasSystemColoursOrdered.Length];
            for (var i = 0; i < AtlasColors.AtlasSystemColoursOrdered.Length; i++)
                AtlasSystemColorsRef[i] = (Color)ColorConverter.ConvertFromString(AtlasColors.AtlasSystemColoursOrdered[i].Value);
        }

        public ColorBarProvider(IWorkbookService workbookService) => this.workbookService = workbookService;

        public event EventHandler<ColorBarChangedEventArgs> ColorBarChanged;
        public event EventHandler<ColorBarRemovedEventArgs> ColorBarRemoved;
        public event EventHandler<ColorBarUpdatedEventArgs> ColorBarUpdated;

        public Color[] GetAtlasSystemColorsRef => AtlasSystemColorsRef;

        /// <summary>
        /// Titles come back in workbook order, and an empty list rather than null is returned when
        /// no workbook is open.
        /// </summary>
        public IList<string> GetColorBarNames
            => HasCurrentWorkbook ? workbookService.CurrentWorkbook.ColorBars.Select(x => x.Title).ToList() : new List<string>();

        /// <summary>
        /// Each call builds fresh view models marked clean, so edits to them leave the workbook
        /// untouched until SaveColorBarsToWorkbook copies them back.
        /// </summary>
        public IList<IColorBarViewModel> GetColorBarViewModels =>
            HasCurrentWorkbook
                ? workbookService.CurrentWorkbook?.ColorBars
                            ?.Select(model => new ColorBarViewModel(model) { IsDirty = false })
                            .ToList<IColorBarViewModel>()
                          ?? new List<IColorBarViewModel>()
                : new List<IColorBarViewModel>();

        private bool HasCurrentWorkbook => workbookService?.CurrentWorkbook != null;

        public IColorBarViewModel CreateColorBarViewModel(ColorBarModel model) => new ColorBarViewModel(model);

        public Color GetBlendedColor(int percentage)
        {
            var color1 = AtlasColors.White;
            var color2 = AtlasColors.Yellow;
            var color3 = AtlasColors.Red;
            // Splits 0–100 into two halves: below 50 it blends white to yellow, and from 50 up it
            // blends yellow to red. For 25 the fraction is 25/50.0 = 0.5 between white and yellow;
            // for 75 it is (75-50)/50.0 = 0.5 between yellow and red.
            return percentage >= 50 ? GetBlendedColor(color2, color3, (percentage - 50) / 50.0) : GetBlendedColor(color1, color2, percentage / 50.0);
        }

        public Color GetBlendedColor(AtlasColor color1, AtlasColor color2, double fraction)
        {
            double rNow = Interpolate(color1.R, color2.R, fraction);
            double gNow = Interpolate(color1.G, color2.G, fraction);
            double bNow = Interpolate(color1.B, color2.B, fraction);

            // Each channel is interpolated and rounded to a byte, so a fraction of 0 gives color1
            // and a fraction of 1 gives color2.
            return Color.FromRgb((byte)Math.Round(rNow), (byte)Math.Round(gNow), (byte)Math.Round(bNow));
        }

        public ColorBarModel GetColorBarModel(string title)
        {
            if (!HasCurrentWorkbook) return null;
            // Adds a default bar to an empty list, which changes the workbook, so the fallback
            // below has a bar to return.
            if (workbookService.CurrentWorkbook.ColorBars.Empty()) workbookService.CurrentWorkbook.ColorBars.Add(new ColorBarModel(Resources.DefaultColorBarName));
            // Titles match here ignoring case; when none matches, the first bar is returned
            // instead.
            return workbookService.CurrentWorkbook.ColorBars.FirstOrDefault(x => x.Title.Equals(title, StringComparison.OrdinalIgnoreCase)) ?? workbookService.CurrentWorkbook.ColorBars.FirstOrDefault();
        }

        public void SaveColorBarsToWorkbook(List<IColorBarViewModel> colorBarViewModels, Guid ownerDisplayID, string selectedColorBarTitle, string activeDisplayColorBarTitle)
        {
            if (!HasCurrentWorkbook) return;

            // When the workbook has no list, an empty one is created and stored so later steps can
            // add to it.
            var workbookColorBars = workbookService.CurrentWorkbook.ColorBars ?? (workbookService.CurrentWorkbook.ColorBars = new List<ColorBarModel>());

            // Workbook bars whose title no view model carries are deleted. When the view-model
            // list is null, Exists yields null, the comparison with false fails, and nothing is
            // removed.
            var viewModelsToRemove = workbookColorBars.Where(model => colorBarViewModels?.Exists(viewModel => viewModel?.Title == model?.Title) == false).ToList();
            var viewModelsToUpdateSave = colorBarViewModels?.Where(viewModel => viewModel.IsDirty).ToList();

            // Nothing to remove or save, and the selected colorbar is the active display colorbar (i.e. no change)
            if (viewModelsToRemove.Count <= 0 && viewModelsToUpdateSave?.Count <= 0 && selectedColorBarTitle?.Equals(activeDisplayColorBarTitle) == true) return;

            if (viewModelsToRemove.Count > 0)
            {
                foreach (var viewModel in viewModelsToRemove)
                {
                    // Each removal raises ColorBarRemoved with a replacement title: the selected
                    // title when the removed bar was the display's active one, and the default bar
                    // name otherwise.
                    workbookColorBars.Remove(viewModel);
                    // Selected Colorbar used is the removed one, so select the new one
                    ColorBarRemoved?.Invoke(this, new ColorBarRemovedEventArgs(viewModel.Title, viewModel.Title.Equals(activeDisplayColorBarTitle)
                        ? selectedColorBarTitle
                        : Resources.DefaultColorBarName));
                }

                workbookService.SetWorkbookDirty();
            }

            if (viewModelsToUpdateSave != null)
            {
                // Records that a newly added bar has already raised ColorBarChanged, so the check
                // after the loop does not raise it a second time.
                var selectedColorBarChanged = false;
                if (viewModelsToUpdateSave.Count > 0)
                    foreach (var viewModel in viewModelsToUpdateSave)
                    {
                        // Unlike GetColorBarModel, this title match is case-sensitive, so a title
                        // that differs only in case is added as a new bar.
                        var model = workbookColorBars.FirstOrDefault(x => x.Title == viewModel.Title);

                        // If a colorbar with the same name as this one exists, update that instead of replacing.
                        if (model != null)
                        {
                            model.Type = viewModel.Type;
                            model.Segments = viewModel.GetSegmentModelArray();

                            ColorBarUpdated?.Invoke(this, new ColorBarUpdatedEventArgs(viewModel.Title));
                        }
                        else
                        {
                            // New bars start active. Example: the workbook holds A and B, the
                            // dirty view models are A and C, the selected bar is C and the active
                            // bar is A. B is removed with the default name as its replacement, A
                            // is updated in place, and C is added and raises ColorBarChanged.
                            model = new ColorBarModel(viewModel.Title)
                            {
                                Type = viewModel.Type,
                                Segments = viewModel.GetSegmentModelArray(),
                                IsActive = true
                            };

                            workbookColorBars.Add(model);

                            // Create a colorbar when we click save and its the selected colorbar and theres not one enabled already for this display
                            if (model.Title.Equals(selectedColorBarTitle) && selectedColorBarTitle?.Equals(activeDisplayColorBarTitle) == false)
                            {
                                ColorBarChanged?.Invoke(this, new ColorBarChangedEventArgs(ownerDisplayID, selectedColorBarTitle));
                                selectedColorBarChanged = true;
                            }
                        }

                        // Clearing the flag lets a repeated save skip this view model; the
                        // workbook is marked dirty once per saved bar.
                        viewModel.IsDirty = false;
                        workbookService.SetWorkbookDirty();
                    }

                // A change of selection alone still notifies the display, but this check runs only
                // when a view-model list was supplied.
                if (!selectedColorBarChanged && selectedColorBarTitle?.Equals(activeDisplayColorBarTitle) == false)
                    ColorBarChanged?.Invoke(this, new ColorBarChangedEventArgs(ownerDisplayID, selectedColorBarTitle));
            }
        }

        /// <summary>
        /// Byte operands are promoted to int, so a falling channel works: 255 to 0 at 0.25 gives
        /// 255 + (-255 × 0.25) = 191.25.
        /// </summary>
        private static double Interpolate(byte value1, byte value2, double fraction) => value1 + (value2 - value1) * fraction;
    }
}
