/*
 * Converts colours between WPF, System.Drawing and AtlasColor by copying the four 8-bit channels,
 * and builds brushes, names, strings and a readable text colour. The AtlasColor brush overloads
 * convert to a WPF colour first, then funnel into the one that creates and optionally freezes the
 * brush.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Core;

namespace System.Windows.Media
{
    public static class ColorExtensions
    {
        private static readonly ColorConverter ColorConverter = new ColorConverter();
        /// <summary>
        /// Built once, when the class is first used; each brush comes out frozen.
        /// </summary>
        public static readonly SolidColorBrush[] AtlasSystemBrushes = AtlasColors.AtlasSystemColours.Select(color => color.ToSolidColorBrush()).ToArray();

        public static AtlasColor ToAtlasColor(this Color color)
        {
            return new AtlasColor(color.A, color.R, color.G, color.B);
        }

        public static AtlasColor ToAtlasColor(this global::System.Drawing.Color color)
        {
            return new AtlasColor(color.A, color.R, color.G, color.B);
        }

        public static global::System.Drawing.Color ToDrawingColor(this Color color)
        {
            return global::System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static global::System.Drawing.Color ToDrawingColor(this AtlasColor color)
        {
            return global::System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Color ToMediaColor(this global::System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Color ToMediaColor(this AtlasColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// A frozen brush can't be changed but can be shared across threads; pass false for a
        /// mutable one.
        /// </summary>
        public static SolidColorBrush ToSolidColorBrush(this Color color, bool freeze = true)
        {
            var brush = new SolidColorBrush(color);
            if (freeze)
                brush.Freeze();
            return brush;
        }

        public static SolidColorBrush ToSolidColorBrush(this AtlasColor color)
        {
            return ToSolidColorBrush(color, true);
        }

        public static SolidColorBrush ToSolidColorBrush(this AtlasColor color, bool freeze)
        {
            return ToSolidColorBrush(color.ToMediaColor(), freeze);
        }

        public static string GetName(this Color color)
        {
            // Compares against each property of Colors; names sharing a value, such as Aqua and
            // Cyan, yield whichever reflection lists first.
            return typeof(Colors).GetProperties().FirstOrDefault(prop => (Color)prop.GetValue(null, null) == color)?.Name ??
                   "Unknown";
        }

        public static string ConvertToString(this Color color)
        {
            return ColorConverter.ConvertToString(color);
        }

        public static Color ToComplementaryTextColor(this Color color)
        {
            // Weighted brightness from 0 to 1, ignoring alpha: grey 128 gives about 0.502 and
            // Black, grey 127 about 0.498 and GhostWhite.
            var luminance = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;

            return luminance > 0.5 ? Colors.Black : Colors.GhostWhite;
        }
    }
}
