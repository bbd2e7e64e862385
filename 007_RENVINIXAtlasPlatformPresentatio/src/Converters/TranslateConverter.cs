/*
 * One-way converter that looks up a display string in a resource manager and returns the input
 * value whenever no text is found. Enum values become keys through ToResourceKey with the "Enum_"
 * prefix and Suffix appended; other values use their ToString. The lookup uses the ResourceManager
 * property when it is set and PresentationResources otherwise, always with the invariant culture.
 * ProvideValue returns the instance itself, so XAML uses this configured object directly.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows.Data;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class TranslateConverter
        : OneWayValueConverterBase
    {
        #region Constants

        /// <summary>
        /// Prefix for enum keys.
        /// </summary>
        private const string EnumPrefix = "Enum_";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// The parameterless form sets Suffix to an empty string, so enum keys then carry only the
        /// prefix.
        /// </summary>
        public TranslateConverter()
            : this("")
        {
            //needed for implicit style (default)
        }

        public TranslateConverter(string suffix)
        {
            this.Suffix = suffix;
        }

        #endregion Constructors

        #region Public Properties

        public ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Suffix to be appended to the value.
        /// </summary>
        [ConstructorArgument("suffix")]
        public string Suffix { get; set; }

        #endregion Public Properties

        #region OneWayValueConverterBase Overrides

        public override object Convert(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string key;
                if (value is Enum valueEnum)
                {
                    // Suffix is added only to enum keys; other values are looked up by their plain
                    // text.
                    key = valueEnum.ToResourceKey(EnumPrefix) + Suffix;
                }
                else
                {
                    key = value?.ToString();
                }

                // Null or blank keys skip the lookup, and the value is returned unchanged.
                if (string.IsNullOrWhiteSpace(key))
                {
                    return value;
                }
                string result;
                if (this.ResourceManager == null)
                {
                    // The invariant culture is passed, so the current UI culture does not choose
                    // which resource text is used.
                    result = PresentationResources.ResourceManager.GetString(
                        key, CultureInfo.InvariantCulture);
                }
                else
                {
                    result = ResourceManager.GetString(key, CultureInfo.InvariantCulture);
                }

                // An empty or missing resource string falls back to the original value rather than
                // showing blank text.
                return string.IsNullOrWhiteSpace(result) ? value : result;
            }
            catch
            {
                // Any exception while building the key or looking it up also returns the original
                // value.
                return value;
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #endregion
    }
}
