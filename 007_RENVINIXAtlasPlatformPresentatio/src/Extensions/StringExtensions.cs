using System.Text;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        ///     Takes a string that's been Base 64 encoded and returns the original unencoded string
        /// </summary>
        public static string FromBase64(this string base64EncodedData)
        {
            // Throws FormatException for input that is not valid Base64.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        ///     Takes a string and returns an encoded Base 64 string
        /// </summary>
        public static string ToBase64(this string plainText)
        {
            // UTF-8 is used in both directions, so ToBase64 and FromBase64 round-trip any string.
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }
    }
}
