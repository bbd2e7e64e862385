/*
 * Upgrades imported workbooks by rewriting Waveform display properties in place. Process walks
 * every display of every page, but only displays whose type is exactly "Waveform" and that carry a
 * StatisticLevel property are changed. For those, the boolean Show*Statistics properties are read,
 * mapped to StatisticOption names and combined per StatisticLevel into a single EnabledStatistics
 * dictionary property. The old statistics properties are then removed and the new one is added. If
 * no option is enabled, Mean at Cell level is used.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import;

internal static class WorkbookImportPostProcessing
{
    internal static Workbook Process(Workbook workbook)
    {
        for (int i = 0, n = workbook.Pages.Count; i < n; i++)
        {
            for (int j = 0, d = workbook.Pages[i].Displays.Count; j < d; j++)
            {
                // The result is written back, although ProcessDisplay returns the same instance it
                // was given.
                workbook.Pages[i].Displays[j] = ProcessDisplay(workbook.Pages[i].Displays[j]);
            }
        }

        return workbook;
    }

    /// <summary>
    /// Read in this order when building EnabledStatistics; each name has an entry in the mapping
    /// below, whose value is parsed as a StatisticOption.
    /// </summary>
    private static readonly IReadOnlyList<string> WaveformStatisticsOptions = new List<string>
    {
        "ShowDeltaStatistics",
        "ShowMinStatistics",
        "ShowMeanStatistics",
        "ShowMaxStatistics",
        "ShowStdDevStatistics"
    };

    /// <summary>
    /// Also lists properties such as ShowAllStatics and ShowLapStatistics, which are dropped
    /// without being read.
    /// </summary>
    private static readonly HashSet<string> WaveformPropertiesToRemove = new HashSet<string>
    {
        "ShowDeltaStatistics",
        "ShowMinStatistics",
        "ShowMeanStatistics",
        "ShowMaxStatistics",
        "ShowStdDevStatistics",
        "ShowAllStatics",
        "ShowDisplayStatistics",
        "ShowSessionStatistics",
        "ShowLapStatistics"
    };

    private static readonly Dictionary<string, string> WaveformStatisticOptionMapping =
        new Dictionary<string, string>
        {
            { "ShowDeltaStatistics", "Delta" },
            { "ShowMinStatistics", "Min" },
            { "ShowMeanStatistics", "Mean" },
            { "ShowMaxStatistics", "Max" },
            { "ShowStdDevStatistics", "StandardDeviation" }
        };

    private static Dictionary<StatisticLevel, StatisticOption> AddStatisticOption(
        Dictionary<StatisticLevel, StatisticOption> enabledStatisticOptions,
        StatisticLevel statisticLevel,
        StatisticOption newStatisticOption)
    {
        // Options for one level are combined with exclusive-or; for example, adding Min and then
        // Max to Session gives Min ^ Max. The dictionary is changed in place and returned.
        if (enabledStatisticOptions.TryGetValue(statisticLevel, out StatisticOption existingStatisticOptions))
        {
            enabledStatisticOptions[statisticLevel] = enabledStatisticOptions[statisticLevel] ^ newStatisticOption;
        }
        else
        {
            enabledStatisticOptions.Add(statisticLevel, newStatisticOption);
        }

        return enabledStatisticOptions;
    }

    private static Display CleanUpProperties(Display display)
    {
        display.RemoveAllProperties(p => WaveformPropertiesToRemove.Contains(p.PropertyName));
        return display;
    }

    private static string GetMapping(string propertyName,
        Dictionary<string, string> mappings)
    {
        string mappingPropertyName = propertyName;
        // Names without a mapping are returned unchanged.
        if (mappings.TryGetValue(propertyName, out string mapping))
        {
            mappingPropertyName = mapping;
        }

        return mappingPropertyName;
    }

    private static bool GetProperty(string propertyName, IEnumerable<ModelProperty> properties,
        out ModelProperty modelProperty)
    {
        // When nothing matches, the out value is an empty placeholder rather than null; names
        // compare ordinally and case-sensitively.
        modelProperty = new ModelProperty("", null);
        bool found = false;

        foreach (ModelProperty property in properties)
        {
            if (property.PropertyName.Equals(propertyName))
            {
                found = true;
                modelProperty = property;
                break;
            }
        }

        return found;
    }

    private static Display ProcessDisplay(Display display)
    {
        if (display.DisplayType == "Waveform")
        {
            ProcessWaveform(display);
        }

        return display;
    }

    private static Display ProcessStatisticsProperties(Display display)
    {
        ModelProperty newEnabledStatistics = new("EnabledStatistics", new Dictionary<StatisticLevel, StatisticOption>());

        // Without a StatisticLevel property the display is left as is, including its old
        // Show*Statistics properties.
        if (GetProperty("StatisticLevel",
                display.Properties,
                out ModelProperty statisticsLevelProperty))
        {
            newEnabledStatistics = SetStatisticOption(ToEnum<StatisticLevel>(statisticsLevelProperty.CurrentValue), newEnabledStatistics, display);

            // Cleanup runs after the options are read, because SetStatisticOption needs the old
            // properties still present.
            display = CleanUpProperties(display);

            display.AddProperty(newEnabledStatistics);
        }

        return display;
    }

    private static Display ProcessWaveform(Display display)
    {
        display = ProcessStatisticsProperties(display);

        return display;
    }

    private static ModelProperty SetStatisticOption(
        StatisticLevel statisticLevel,
        ModelProperty enabledStatistics,
        Display display)
    {
        bool statOptionFound = false;

        for (int i = 0, n = WaveformStatisticsOptions.Count; i < n; ++i)
        {
            if (GetProperty(WaveformStatisticsOptions[i], display.Properties, out ModelProperty property))
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case, treats null as
                // false and throws FormatException for other text.
                if (Convert.ToBoolean(property.CurrentValue))
                {
                    // The cast holds because the value was created as this dictionary type when
                    // EnabledStatistics was built.
                    Dictionary<StatisticLevel, StatisticOption> enabledStatisticsValue = (Dictionary<StatisticLevel, StatisticOption>)enabledStatistics.CurrentValueByType;
                    // CrossSession is spread over three levels: with only ShowMean true, the
                    // result is Display, Session and Cell each holding Mean.
                    if (statisticLevel.Equals(StatisticLevel.CrossSession))
                    {
                        enabledStatisticsValue = AddStatisticOption(enabledStatisticsValue, StatisticLevel.Display,
                            ToEnum<StatisticOption>(GetMapping(property.PropertyName, WaveformStatisticOptionMapping)));
                        enabledStatisticsValue = AddStatisticOption(enabledStatisticsValue, StatisticLevel.Session,
                            ToEnum<StatisticOption>(GetMapping(property.PropertyName, WaveformStatisticOptionMapping)));
                        enabledStatisticsValue = AddStatisticOption(enabledStatisticsValue, StatisticLevel.Cell,
                            ToEnum<StatisticOption>(GetMapping(property.PropertyName, WaveformStatisticOptionMapping)));
                    }
                    else
                    {
                        enabledStatisticsValue = AddStatisticOption(enabledStatisticsValue,
                            statisticLevel, ToEnum<StatisticOption>(GetMapping(property.PropertyName, WaveformStatisticOptionMapping)));
                    }
                    statOptionFound = true;
                    enabledStatistics.CurrentValueByType = enabledStatisticsValue;
                }
            }
        }

        // For example, a display at Session level with every Show*Statistics false ends with
        // exactly {Cell: Mean}.
        if (!statOptionFound)
        {
            // if the statistics only contains cross-session properties then set it all False,
            // then we need to add the Mean property to the dictionary.
            // Per statistic restriction, all the statistic must have one minimum value like Mean statistic not False
            Dictionary<StatisticLevel, StatisticOption> enabledStatisticsValue = (Dictionary<StatisticLevel, StatisticOption>)enabledStatistics.CurrentValueByType;
            enabledStatistics.CurrentValueByType = AddStatisticOption(enabledStatisticsValue,
                StatisticLevel.Cell, StatisticOption.Mean);
        }

        return enabledStatistics;
    }

    /// <summary>
    /// Parsing is case-sensitive and throws ArgumentException when the text names no member of T.
    /// </summary>
    private static T ToEnum<T>(string str)
    {
        return (T)Enum.Parse(typeof(T), str);
    }
}
