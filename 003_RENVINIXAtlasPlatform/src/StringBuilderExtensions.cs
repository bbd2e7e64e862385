/*
 * Appends a custom numeric format string made of zero placeholders, with a fixed number of digits
 * on each side of the decimal point.
 */
using System.Text;

namespace RENVINIX.Atlas.Platform
{
    internal static class StringBuilderExtensions
    {
        public static void BuildCustomFixedPointFormatString(this StringBuilder builder, int digitsLeftOfDecimalPoint, int digitsRightOfDecimalPoint)
        {
            if (digitsLeftOfDecimalPoint > 0)
            {
                builder.Append('0', digitsLeftOfDecimalPoint);
            }

            // For example, 3 and 2 append "000.00", while 0 and 2 append only ".00".
            if (digitsRightOfDecimalPoint > 0)
            {
                builder.Append('.');

                builder.Append('0', digitsRightOfDecimalPoint);
            }
        }
    }
}
