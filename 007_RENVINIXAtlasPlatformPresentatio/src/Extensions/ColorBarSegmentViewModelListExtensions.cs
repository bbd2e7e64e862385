/*
 * Reads segment properties by position counted from the end of the list, so index 0 means the last
 * segment; indices outside the list return a neutral value instead of throwing.
 */
using System.Windows;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions
{
    public static class ColorBarSegmentViewModelListExtensions
    {
        /// <summary>
        /// With 4 segments, index 0 reads segments[3] and index 3 reads segments[0]; index 4 or -1
        /// returns the default alignment.
        /// </summary>
        public static VerticalAlignment GetSegmentAlignment(this IList<IColorBarSegmentViewModel> segments, int index)
        {
            var reverseIndex = segments.Count;
            if (index < 0 || index >= reverseIndex)
            {
                return default;
            }

            return segments[reverseIndex - index - 1].VerticalAlignment;
        }

        /// <summary>
        /// An index outside the list yields AtlasColors.Transparent rather than an exception.
        /// </summary>
        public static AtlasColor GetSegmentColor(this IList<IColorBarSegmentViewModel> segments, int index)
        {
            var reverseIndex = segments.Count;
            if (index < 0 || index >= reverseIndex)
            {
                return AtlasColors.Transparent;
            }

            return segments[reverseIndex - index - 1].Color;
        }

        /// <summary>
        /// An index outside the list, or an empty list, yields 0.0.
        /// </summary>
        public static double GetSegmentValue(this IList<IColorBarSegmentViewModel> segments, int index)
        {
            var reverseIndex = segments.Count;
            if (index < 0 || index >= reverseIndex)
            {
                return 0.0;
            }

            return segments[reverseIndex - index - 1].Value;
        }
    }
}
