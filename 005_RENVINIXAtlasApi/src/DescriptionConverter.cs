namespace RENVINIX.Atlas.Api
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// An enum converter that uses the description attribute of enum members as their string representation.
    /// </summary>
    public class DescriptionConverter : EnumConverter
    {
        /// <summary>
        /// The enum type that is being handled.
        /// </summary>
        private readonly Type enumType;

        /// <summary>
        /// An EnumConverter that returns the description for a specific attribute as the "value".
        /// </summary>
        /// <param name="type">The type of enum.</param>
        public DescriptionConverter(Type type) : base(type)
        {
            this.enumType = type;
        }

        /// <summary>
        /// Returns whether this converter can convert the provided object for the provided type.
        /// </summary>
        /// <param name="context">Format context.</param>
        /// <param name="srcType">The type being queries about.</param>
        /// <returns>Whether conversion is possible</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            // Only strings are accepted as a source, and CanConvertTo below likewise allows only
            // string targets.
            return (srcType == typeof(string));
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type.
        /// </summary>
        /// <param name="context">Format context.</param>
        /// <param name="destType">The type being queries about.</param>
        /// <returns>Whether conversion is possible</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return (destType == typeof(string));
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">Format context.</param>
        /// <param name="culture">Format culture.</param>
        /// <param name="value">The requested value.</param>
        /// <returns>The converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // GetFields on an enum also returns the instance field value__. It has no
            // DescriptionAttribute, so the null test skips it.
            foreach(var fieldInfo in this.enumType.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;

                // The comparison is ordinal and case-sensitive, and the first member whose
                // description matches wins.
                if (null != attribute && (string)value == attribute.Description)
                {
                    return Enum.Parse(this.enumType, fieldInfo.Name);
                }
            }

            // Falls back to the member name. Enum.Parse also accepts numeric strings and
            // comma-separated lists, and throws ArgumentException for unknown text.
            return Enum.Parse(this.enumType, (string)value);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">Format context.</param>
        /// <param name="culture">Format culture.</param>
        /// <param name="value">The requested value.</param>
        /// <param name="destType">The type of the conversion.</param>
        /// <returns>The converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // A string is returned whatever destType asks for. Members without a description use
            // ToString.
            var name = Enum.GetName(this.enumType, value);
            var attribute = name == null ? null : Attribute.GetCustomAttribute(this.enumType.GetField(name), typeof(DescriptionAttribute)) as DescriptionAttribute;

            return attribute != null ? attribute.Description : value.ToString();
        }
    }
}
