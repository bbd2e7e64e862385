/*
 * Shows an enum member as the text of its DescriptionAttribute, and falls back to the member's
 * name when it has none.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public class EnumToDescriptionConverter :
    OneWayValueConverterBase
{
    public override object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Input that is not an enum, including null, returns UnsetValue so the binding uses its
        // fallback.
        if (value is not Enum enumVal)
        {
            return DependencyProperty.UnsetValue;
        }

        // The field is looked up by the value's string form. A combined flags value such as "A, B"
        // matches no field, so the result is null and the method returns that string.
        DescriptionAttribute[]? attribs = (DescriptionAttribute[]?)enumVal
            .GetType()
            .GetField(enumVal.ToString()!)
            ?.GetCustomAttributes(typeof(DescriptionAttribute), false);

        if (attribs == null || attribs.Length == 0)
        {
            return enumVal.ToString();
        }
        return attribs[0].Description;
    }
}
