/*
 * Manages named color bars: it lists bar names and view models, builds view models from models,
 * looks models up by title, blends colors, saves bars to a workbook for a display, and raises
 * events when a bar changes, is removed or is updated.
 */
using System;
using System.Collections.Generic;

using System.Windows.Media;

using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IColorBarProvider
    {
        event EventHandler<ColorBarChangedEventArgs> ColorBarChanged;
        event EventHandler<ColorBarRemovedEventArgs> ColorBarRemoved;
        event EventHandler<ColorBarUpdatedEventArgs> ColorBarUpdated;

        Color[] GetAtlasSystemColorsRef { get; }

        IList<string> GetColorBarNames { get; }

        IList<IColorBarViewModel> GetColorBarViewModels { get; }

        IColorBarViewModel CreateColorBarViewModel(ColorBarModel model);

        /// <summary>
        /// Overloaded: one form takes a single integer percentage, the other takes two colors and a
        /// fraction.
        /// </summary>
        Color GetBlendedColor(int percentage);

        Color GetBlendedColor(AtlasColor color1, AtlasColor color2, double fraction);

        ColorBarModel GetColorBarModel(string title);

        /// <summary>
        /// Save color bars to the workbook.
        /// </summary>
        void SaveColorBarsToWorkbook(List<IColorBarViewModel> colorBarViewModels, Guid ownerDisplayID, string selectedColorBarTitle, string activeDisplayColorBarTitle);
    }
}
