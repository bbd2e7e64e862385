namespace System.ComponentModel
{
    using System.Collections;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// This extends the core EnumConverter, which works with enums. This will let us use the Description attribute on items.
    /// </summary>
    public sealed class EnumDescriptionTypeConverter : EnumConverter
    {
        /// <summary>
        /// Construct the base <see cref="EnumConverter"/>.
        /// </summary>
        /// <param name="type">The Enum type to convert.</param>
        public EnumDescriptionTypeConverter(Type type) : base(type)
        {
        }

        /// <summary>
        /// Convert the enum to a string, using the description attribute if present.
        /// </summary>
        /// <param name="context">A format context.</param>
        /// <param name="culture">A culture into which t convert.</param>
        /// <param name="value">The value to be converted.</param>
        /// <param name="destinationType">The type to convert the value to.</param>
        /// <returns>The converted string value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null value returns null whatever destinationType is.
            if (value == null)
            {
                return null;
            }

            if (destinationType == typeof(string))
            {
                // Reads the DescriptionAttribute from the enum field named by ToString. The first
                // description wins, and the member name is the fallback.
                var field = value.GetType().GetField(value.ToString());
                if (field == null)
                {
                    return value.ToString();
                }

                return ((IEnumerable)field.GetCustomAttributes(typeof(DescriptionAttribute), false))
                    .OfType<DescriptionAttribute>()
                    .Select(a => a.Description).FirstOrDefault() ?? value.ToString();
            }

            // Any destination other than string keeps EnumConverter's behaviour.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
