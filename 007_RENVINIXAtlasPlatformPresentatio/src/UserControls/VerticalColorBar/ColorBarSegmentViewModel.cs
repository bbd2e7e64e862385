/*
 * Holds one colour bar segment's colour, label and numeric value for binding, and keeps Text and
 * Value in step. Setting Text parses a number from it, and setting Value writes its invariant
 * string back into Text. Each setter writes the other's field directly, so neither triggers the
 * other. Setting Color also refreshes StrokeColor, and every constructor gives the segment a new
 * Identifier, which the colour bar view model uses to find it when visibility is toggled.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Presentation;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.VerticalColorBar
{
    internal sealed class ColorBarSegmentViewModel : BindableBase, IColorBarSegmentViewModel
    {
        private AtlasColor color;

        private bool isAxisLabelVisible;

        private bool isHidden;

        private AtlasColor strokeColor;

        private string text;

        private double value;

        private VerticalAlignment verticalAlignment;

        internal ColorBarSegmentViewModel()
        {
            Identifier = Guid.NewGuid();
            // Labels start visible. Text stays null unless a constructor goes on to set a value or
            // text.
            IsAxisLabelVisible = true;
        }

        public ColorBarSegmentViewModel(AtlasColor color)
            : this()
        {
            InitialiseValue(0.0);
            Color = color;
            VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Used by ColorBarControlViewModel.CreateCustomColorBar.
        /// </summary>
        public ColorBarSegmentViewModel(AtlasColor color, string text, VerticalAlignment alignment = VerticalAlignment.Top)
            : this()
        {
            Color = color;
            Text = text;
            // No value is passed in, because the Text setter derives it from the label.
            VerticalAlignment = alignment;
        }

        public ColorBarSegmentViewModel(ColorBarSegmentModel model, ColorBarType type)
            : this()
        {
            InitialiseValue(model.Value);
            Color = model.Color;
            // Marker bars align their labels to the top, and every other type aligns them to the
            // bottom.
            SetVerticalAlignment(type);
        }

        public AtlasColor Color
        {
            get => color;
            set
            {
                if (SetProperty(ref color, value))
                {
                    // Runs only when the colour really changed. The stroke keeps the new R, G and
                    // B with a fixed first component of 33.
                    StrokeColor = new AtlasColor(33, value.R, value.G, value.B);
                }
            }
        }

        public int DecimalPlaces
        {
            get
            {
                // Counts every character after the first ".", e.g. "12.50" gives 5 - 2 - 1 = 2,
                // and "7" gives 0.
                int pointIndex = Text.IndexOf(".", StringComparison.Ordinal);
                return pointIndex == -1 ? 0 : Text.Length - pointIndex - 1;
            }
        }

        public Guid Identifier { get; }

        public bool IsAxisLabelVisible
        {
            get => isAxisLabelVisible;
            set => SetProperty(ref isAxisLabelVisible, value);
        }

        public bool IsHidden
        {
            get => isHidden;
            set => SetProperty(ref isHidden, value);
        }

        public AtlasColor StrokeColor
        {
            get => strokeColor;
            private set => SetProperty(ref strokeColor, value);
        }

        public string Text
        {
            get => text;
            set
            {
                // The text is trimmed first, so surrounding spaces affect neither the stored text
                // nor the parse.
                string updatedText = value.Trim();
                double updatedValue;
                bool parsedvalue = Double.TryParse(updatedText, NumberStyles.Any,
                                                    CultureInfo.InvariantCulture, out updatedValue);

                if (parsedvalue)
                {
                    // Value is rewritten only when the text actually changed.
                    if (SetProperty(ref text, updatedText))
                    {
                        SetProperty(ref this.value, updatedValue, nameof(Value));
                    }
                }
                else
                {
                    SetProperty(ref text, updatedText);

                    // No need to get too clever here; we're just looking
                    // for a number at the beginning of the string as
                    // the number beyond it is probably units.
                    Match match = Regex.Match(updatedText, @"^[+-]?\d+(\.\d+)?");
                    // When the whole text is not a number, the leading number is used instead:
                    // "3.5 kg" gives 3.5, and text with no leading digits gives 0.
                    double val = 0;
                    if (match.Success)
                    {
                        val = Double.TryParse(match.Value, NumberStyles.Any,
                                                CultureInfo.InvariantCulture, out updatedValue)
                            ? updatedValue
                            : 0;
                    }
                    SetProperty(ref this.value, val, nameof(Value));
                }
            }
        }

        public double Value
        {
            get => value;
            set
            {
                if (SetProperty(ref this.value, value))
                {
                    // Writes the text field directly rather than through Text, so the number is
                    // not parsed back; 2.5 becomes "2.5".
                    SetProperty(ref text, value.ToString(CultureInfo.InvariantCulture), nameof(Text));
                }
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            get => verticalAlignment;
            set => SetProperty(ref verticalAlignment, value);
        }

        public void SetVerticalAlignment(ColorBarType type)
        {
            VerticalAlignment = type == ColorBarType.Marker
                ? VerticalAlignment.Top
                : VerticalAlignment.Bottom;
        }

        private void InitialiseValue(double newValue)
        {
            // Setting newValue - 1 first forces a real change, so the second assignment differs
            // and writes Text. With newValue 0, a single assignment would equal the field's
            // default, report no change and leave Text null.
            Value = newValue - 1.0;
            Value = newValue;
        }
    }
}
