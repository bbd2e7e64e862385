/*
 * Orders filter items by their Name text, choosing a comparison by the item's GroupName: numeric,
 * date or plain string for known groups, and a variant comparer for any other group that tries
 * long, then date-time, then date, then string. Comparers are shared static instances held in one
 * static dictionary, which the static constructor fills and which grows the first time an unknown
 * group is seen. Each typed comparer falls back to comparing the names as strings when either name
 * fails to parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RENVINIX.Atlas.Api.Filter;

public class TypeAwareComparer : IComparer<FilterItem>
{
    private const string DateTimeFormat = "MM/dd/yyyy HH:mm:ss";
    private const string DateFormat = "MM/dd/yyyy";
    /// <summary>
    /// Keyed by GroupName with exact, case-sensitive matching; group names not listed below are
    /// added on first lookup and mapped to the variant comparer.
    /// </summary>
    private static readonly Dictionary<string, IComparer<FilterItem>> Comparers = new();
    private static readonly StringAsIntComparer StringAsIntComparerInstance = new();
    private static readonly StringAsLongComparer StringAsLongComparerInstance = new();
    private static readonly StringAsDateTimeComparer StringAsDateComparerInstance = new(DateFormat);
    private static readonly StringAsDateTimeComparer StringAsDateTimeComparerInstance = new(DateTimeFormat);
    private static readonly StringAsStringComparer StringAsStringComparerInstance = new();
    private static readonly StringAsVariantComparer StringAsVariantComparerInstance = new();
    
    static TypeAwareComparer()
    {
        Comparers.Add("Identifier", StringAsStringComparerInstance);
        Comparers.Add("SessionType", StringAsStringComparerInstance);
        Comparers.Add("EndTime", StringAsLongComparerInstance);
        Comparers.Add("StartTime", StringAsLongComparerInstance);
        Comparers.Add("FastestLap", StringAsLongComparerInstance);
        Comparers.Add("State", StringAsIntComparerInstance);
        // TimeOfRecording values are parsed with a time of day, while the date-of-recording group
        // further down parses date-only text.
        Comparers.Add("TimeOfRecording", StringAsDateTimeComparerInstance);
        Comparers.Add("VersionString", StringAsStringComparerInstance);
        Comparers.Add("Car", StringAsStringComparerInstance);
        Comparers.Add("Car Description", StringAsStringComparerInstance);
        Comparers.Add("Chassis number", StringAsStringComparerInstance);
        Comparers.Add("Circuit", StringAsStringComparerInstance);
        Comparers.Add("Date of recording", StringAsDateComparerInstance);
        Comparers.Add("Driver", StringAsStringComparerInstance);
        Comparers.Add("ECU Serial No.", StringAsStringComparerInstance);
        Comparers.Add("ECU Version", StringAsStringComparerInstance);
        Comparers.Add("Engine Description", StringAsStringComparerInstance);
        Comparers.Add("Extra notes", StringAsStringComparerInstance);
        Comparers.Add("Note 1", StringAsStringComparerInstance);
        Comparers.Add("Note 2", StringAsStringComparerInstance);
        Comparers.Add("Pit Lane Trigger", StringAsStringComparerInstance);
        Comparers.Add("Session Description", StringAsStringComparerInstance);
        Comparers.Add("Session Name", StringAsStringComparerInstance);
        Comparers.Add("Session Number", StringAsStringComparerInstance);
        Comparers.Add("Weather", StringAsStringComparerInstance);

    }

    public int Compare(FilterItem? x, FilterItem? y)
    {
        // The comparer is chosen from x, or from y when x is null, so both items are expected to
        // share a group; the other item's group is never consulted.
        return GetComparer(x ?? y).Compare(x, y);
    }

    private static IComparer<FilterItem> GetComparer(FilterItem? filterItem)
    {
        if (filterItem is null)
        {
            // Reached only when both items are null; the variant comparer then compares two null
            // names, which are equal.
            return StringAsVariantComparerInstance;
        }
        
        if (Comparers!.TryGetValue(filterItem.GroupName, out IComparer<FilterItem>? comparer))
        {
            return comparer;
        }

        // Caching the fallback means later lookups for the same group hit the dictionary directly.
        Comparers.Add(filterItem.GroupName, StringAsVariantComparerInstance);

        return StringAsVariantComparerInstance;
    }

    private class StringAsVariantComparer : IComparer<FilterItem>
    {
        public int Compare(FilterItem? x, FilterItem? y)
        {
            string? xName = x?.Name;
            string? yName = y?.Name;

            // Both names must parse for a typed comparison: 9 and 10 compare as numbers, putting 9
            // first, whereas the final string comparison would put 10 first.
            if (long.TryParse(xName, out long xLong) && long.TryParse(yName, out long yLong))
            {
                return Comparer<long>.Default.Compare(xLong, yLong);
            }

            // Exact parsing requires the full month/day/year hour:minute:second shape, and
            // AssumeUniversal reads the text as UTC; the date-only format is tried only after this
            // fails.
            if (DateTime.TryParseExact(xName, DateTimeFormat, Cultures.Atlas10Default, DateTimeStyles.AssumeUniversal,
                    out var xDateTime) &&
                DateTime.TryParseExact(yName, DateTimeFormat, Cultures.Atlas10Default, DateTimeStyles.AssumeUniversal,
                    out var yDateTime))
            {
                return Comparer<DateTime>.Default.Compare(xDateTime, yDateTime);
            }

            if (DateTime.TryParseExact(xName, DateFormat, Cultures.Atlas10Default, DateTimeStyles.AssumeUniversal,
                    out var xDate) &&
                DateTime.TryParseExact(yName, DateFormat, Cultures.Atlas10Default, DateTimeStyles.AssumeUniversal,
                    out var yDate))
            {
                return Comparer<DateTime>.Default.Compare(xDate, yDate);
            }

            return Comparer<string?>.Default.Compare(xName, yName);
        }
    }

    private class StringAsIntComparer : IComparer<FilterItem>
    {
        public int Compare(FilterItem? x, FilterItem? y)
        {
            // If only one of the two names parses, the pair falls back to string order, so a mix
            // of numeric and non-numeric names is not ordered purely by number.
            if (int.TryParse(x?.Name, out int xInt))
            {
                if (int.TryParse(y?.Name, out int yInt))
                {
                    return Comparer<int>.Default.Compare(xInt, yInt);
                }
            }

            return Comparer<string>.Default.Compare(x?.Name, y?.Name);
        }
    }

    private class StringAsLongComparer : IComparer<FilterItem>
    {
        public int Compare(FilterItem? x, FilterItem? y)
        {
            if (long.TryParse(x?.Name, out long xLong))
            {
                if (long.TryParse(y?.Name, out long yLong))
                {
                    return Comparer<long>.Default.Compare(xLong, yLong);
                }
            }

            return Comparer<string>.Default.Compare(x?.Name, y?.Name);
        }
    }

    /// <summary>
    /// Serves both the date and the date-time groups, each instance holding its own exact format.
    /// </summary>
    private class StringAsDateTimeComparer : IComparer<FilterItem>
    {
        private readonly string dateFormat;

        public StringAsDateTimeComparer(string dateFormat)
        {
            this.dateFormat = dateFormat;
        }

        public int Compare(FilterItem? x, FilterItem? y)
        {
            // As with the numeric comparers, both names must parse or the pair is compared as
            // strings.
            if (DateTime.TryParseExact(x?.Name, dateFormat, Cultures.Atlas10Default, DateTimeStyles.AssumeUniversal,
                    out DateTime xDateTime))
            {
                if (DateTime.TryParseExact(y?.Name, dateFormat, Cultures.Atlas10Default, DateTimeStyles.AssumeUniversal,
                        out DateTime yDateTime))
                {
                    return Comparer<DateTime>.Default.Compare(xDateTime, yDateTime);
                }
            }

            return Comparer<string>.Default.Compare(x?.Name, y?.Name);
        }
    }

    private class StringAsStringComparer : IComparer<FilterItem>
    {
        public int Compare(FilterItem? x, FilterItem? y)
        {
            // Comparer<string>.Default compares by the current culture and puts a null name before
            // any non-null one.
            return Comparer<string>.Default.Compare(x?.Name, y?.Name);
        }
    }
}
