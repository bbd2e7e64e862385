/*
 * Runs the converters stored in the list itself as a chain, passing each one's output to the next.
 * ConvertBack runs them backwards by reversing the list in place, and the shouldReverse flag
 * tracks which way the list currently faces. The binding parameter is split on unescaped commas,
 * and each piece goes to the converter at the matching position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;

public sealed class SequentialValueConverter :
    List<IValueConverter>,
    IValueConverter
{
    /// <summary>
    /// These pieces are kept between calls, so a null parameter reuses the previous split.
    /// </summary>
    private string?[]? parameters;
    private bool shouldReverse;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        ExtractParameters(parameter);

        if (shouldReverse)
        {
            Reverse();
            shouldReverse = false;
        }

        return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, GetParameter(converter), culture));
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        ExtractParameters(parameter);
        if (!shouldReverse)
        {
            Reverse();
            shouldReverse = true;
        }

        return this.Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, GetParameter(converter), culture));
    }

    private void ExtractParameters(object? parameter)
    {
        if (parameter != null)
        {
            // The lookbehind skips commas that follow a backslash, so "a,b\,c" splits into "a" and
            // "b\,c", and Regex.Unescape later turns the second piece into "b,c".
            parameters = Regex.Split(parameter.ToString()!, @"(?<!\\),");
        }
    }

    private string? GetParameter(IValueConverter converter)
    {
        if (parameters == null)
        {
            return null;
        }

        // When the list is reversed, the index is mirrored so each converter still gets the piece
        // written for its original position. With three converters, the one now first receives
        // piece 2.
        int converterIndex = shouldReverse ? Count - 1 - LastIndexOf(converter) : IndexOf(converter);

        string? parameter;
        // If there are fewer pieces than converters, the remaining converters get a null
        // parameter.
        try
        {
            parameter = parameters[converterIndex];
        }
#pragma warning disable CA1031 // We don't care about this exception. Doesn't fit the flow
        catch (IndexOutOfRangeException)
#pragma warning restore CA1031 // Do not catch general exception types
        {
            parameter = null;
        }

        if (parameter != null)
        {
            parameter = Regex.Unescape(parameter);
        }

        return parameter;
    }
}
