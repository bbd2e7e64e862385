using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Presentation.CommonDisplayProperties
{
    /// <summary>
    /// Provides options for display properties that are enums.\
    /// </summary>
    public static class DisplayPropertyOptions
    {
        /// <summary>
        /// Options for the Auto-Data Refresh Rate display property.
        /// </summary>
        [TypeConverter(typeof(DescriptionConverter))]
        public enum AutoDataRefreshRatesHz
        {
            /// <summary>
            /// Each Description is the text shown to the user; the value's position in the enum,
            /// not its rate, gives its number.
            /// </summary>
            [Description("1 Hz")]
            One,

            [Description("2 Hz")]
            Two,

            [Description("5 Hz")]
            Five,

            [Description("10 Hz")]
            Ten,

            [Description("20 Hz")]
            Twenty,

            [Description("30 Hz")]
            Thirty,

            [Description("4 Hz")]
            Rate4,

            [Description("1 Hz")]
            Rate1 = One,

            [Description("2 Hz")]
            Rate2 = Two,

            [Description("10 Hz")]
            Rate10 = Ten,
        };
    }
}
