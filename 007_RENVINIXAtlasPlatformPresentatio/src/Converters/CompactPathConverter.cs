/*
 * Shortens text to fit a character limit taken from the binding parameter through ToInt, with 50
 * as ToInt's fallback. Text containing a backslash is treated as a path and compacted by the
 * Windows shell function PathCompactPathEx, and any other text goes to the inherited Trim.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    public sealed class CompactPathConverter : StringTrimmerConverter
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
        static extern bool PathCompactPathEx(
            [Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);

        public override object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            string? input = value as string;
            int scale = parameter.ToInt(50);
            if (input?.Contains("\\") == true)
            {
                // The buffer size and cchMax are scale + 1 because the count includes the
                // terminating null, so a scale of 50 gives a 51-slot buffer and at most 50 visible
                // characters.
                StringBuilder pszOut = new StringBuilder(scale + 1);

                PathCompactPathEx(pszOut, input, scale + 1, 0x00000000);
                return pszOut.ToString();
            }

            return Trim(input, scale);
        }
    }
}
