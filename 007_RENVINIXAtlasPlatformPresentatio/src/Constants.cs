/*
 * Holds shared string keys and a hue-sorted palette of solid brushes.
 */
using System.Linq;
using System.Windows.Media;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    public static class Constants
    {
        public const string DataSourceToolbarName = "DataSource";
        public const string PlaceholderDisplay = "PlaceholderDisplay";
        public const string SessionBrowserViewName = "SessionBrowserWindow";
        public const string ParameterIdentifierText = "ParameterIdentifier";
        public const string PageIdentifier = "Page";
        public const string RegistrationUniqueIdText = "RegistrationUniqueId";
        public static readonly string AtlasBusyIndicator = "AtlasBusyIndicator";
        /// <summary>
        /// Declared before SolidBrushes because static initializers run in textual order; otherwise
        /// the Concat below would see null.
        /// </summary>
        private static readonly SolidColorBrush[] CustomBrushes = { Colors.Black.ToSolidColorBrush(), Colors.Transparent.ToSolidColorBrush() };

        /// <summary>
        /// Black and transparent have equal RGB channels, so GetHue gives 0 and they fall among the
        /// first brushes. OrderBy is stable, so tied hues keep their concatenation order.
        /// </summary>
        public static readonly SolidColorBrush[] SolidBrushes =
            ColorExtensions.AtlasSystemBrushes.Concat(CustomBrushes).OrderBy(b => b.Color.ToDrawingColor().GetHue()).ToArray();
    }
}
