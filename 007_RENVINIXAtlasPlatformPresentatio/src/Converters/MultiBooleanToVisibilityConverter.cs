/*
 * Combines several bound booleans, after flipping the ones chosen by InversionMask, using AND, or
 * using OR when OrCondition is set. It returns Visible for a true result and FalseVisibility
 * otherwise. The class is also its own markup extension, so it can be created inline in XAML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

/// <summary>
/// Performs a logical operation against collection of values and returns the value as a <see cref="Visibility"/> enumeration.
/// </summary>
[MarkupExtensionReturnType(typeof(Visibility))]
public class MultiBooleanToVisibilityConverter : MarkupExtension, IMultiValueConverter
{
    public Visibility FalseVisibility { get; set; } = Visibility.Hidden;
    public int InversionMask { get; set; }
    public bool OrCondition { get; set; }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Bit i of InversionMask inverts values[i]: after the complement, a zero bit at position i
        // marks that value for flipping. For example, with a mask of 2 and values {true, true},
        // the second value becomes false, so AND gives FalseVisibility.
        int invert = ~InversionMask;
        // AND starts from true and OR starts from false. Non-bool entries are skipped, so if there
        // are no bools, AND gives Visible and OR gives FalseVisibility.
        bool returnValue = !OrCondition;
        for (int i = 0; i < values.Length; i++)
        {
            object value = values[i];
            if (value is bool)
            {
                if ((invert >> i & 0x1) == 0)
                {
                    value = !(bool)value;
                }

                if (OrCondition)
                {
                    returnValue = returnValue || ((bool)value);
                }
                else
                {
                    returnValue = returnValue && ((bool)value);
                }
            }
        }

        return returnValue ? Visibility.Visible : FalseVisibility;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
