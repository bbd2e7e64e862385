/*
 * Repairs a deserialised workbook in place through CleanupWorkbook, which runs a fixed sequence of
 * passes over pages, displays, parameters, color bars, filters and recorder settings. Duplicate
 * display identities are resolved by cloning pages before the filter passes collect the identities
 * that remain, so stored filters are pruned against the displays that are kept. Later passes drop
 * null entries and the recorder settings of two listed types. The last pass rewrites parameter
 * identifier suffixes through a small adapter that works over both parameter and parameter set
 * models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Data.Filter;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Services;

internal class WorkbookCleanupService : IWorkbookCleanupService
{
    /// <summary>
    /// Recorder type identifiers whose settings RemoveRedundantRecorders deletes; they are compared
    /// ignoring case.
    /// </summary>
    internal const string LdfRecorderType = "3deb35f0-f58a-4d12-88b3-8d800d119e27";
    internal const string AdfRecorderType = "EE87ECEB-A4FE-446C-9359-94A07400C2DD";
    private readonly ILogger logger;
    private readonly ISerialisedLayoutProvider serialisedLayoutProvider;

    /// <summary>
    /// Display types whose identities are collected for the error and event filter passes; lookups
    /// are case-sensitive, so each accepted spelling is listed separately, and the bool value is
    /// ignored.
    /// </summary>
    private readonly IReadOnlyDictionary<string, bool> validErrorDisplayTypes = new Dictionary<string, bool>
    {
        { "ErrorDisplay", true }, {"Errordisplay", true}
    };

    private readonly IReadOnlyDictionary<string, bool> validEventDisplayTypes = new Dictionary<string, bool>
    {
        { "Waveform", true }, { "EventDisplay", true }, { "Eventdisplay", true }
    };

    public WorkbookCleanupService(ILogger logger, ISerialisedLayoutProvider serialisedLayoutProvider)
    {
        this.logger = logger;
        this.serialisedLayoutProvider = serialisedLayoutProvider;
    }

    /// <summary>
    /// Page cloning runs before ClearUpFilterProviders so filters are matched against the displays
    /// that are kept, and null parameter models are removed before RemapParameterIdentifiers reads
    /// their identifiers.
    /// </summary>
    public void CleanupWorkbook(Workbook workbook)
    {
        FixPropertyGuids(workbook);
        ClearUpColorBars(workbook);
        ClearUpDisplaysWithIdenticalScopeIdentifier(workbook);
        ClearUpFilterProviders(workbook, "EventFilters", validEventDisplayTypes);
        ClearUpFilterProviders(workbook, "ErrorFilters", validErrorDisplayTypes);
        workbook.CompositeSessionContainerModels.RemoveNullEntries();
        RemoveNullParameterModels(workbook);
        RemoveRedundantRecorders(workbook);
        RemapParameterIdentifiers(workbook);
    }

    private static void ClearUpColorBars(Workbook workbook)
    {
        // Every color bar titled with the default name is taken out and the rest are sorted by
        // title. One default bar is then put back at the front: the first existing one, or a new
        // ColorBarModel if there was none. Further default-titled bars are dropped, e.g. [B,
        // Default, A, Default] becomes [Default, A, B].
        var colorbars = workbook.ColorBars.Where(cb => cb.Title == Api.Properties.Resources.DefaultColorBarName).ToList();
        for (var i = 0; i < colorbars.Count(); i++)
        {
            workbook.ColorBars.Remove(colorbars[i]);
        }

        var tmp = workbook.ColorBars.Select(cb => cb).OrderBy(cb => cb.Title).ToList();
        if (colorbars.Count < 1)
        {
            tmp.Insert(0, new ColorBarModel());
        }
        else
        {
            tmp.Insert(0, colorbars.First());
        }

        workbook.ColorBars = tmp;
    }

    private void ClearUpDisplaysWithIdenticalScopeIdentifier(Workbook workbook)
    {
        var existingScopeIds = new HashSet<string>();
        var pages = workbook.Pages;
        // Pages are walked from last to first, so the latest page keeps its displays and an
        // earlier page that reuses an identity already seen is the one replaced.
        for (var i = pages.Count - 1; i >= 0; i--)
        {
            var duplicateScopeIdentifiersFound = false;
            foreach (var display in pages[i].Displays)
            {
                if (!existingScopeIds.Contains(display.Identity))
                {
                    existingScopeIds.Add(display.Identity);
                }
                else
                {
                    duplicateScopeIdentifiersFound = true;
                    // Stopping at the first repeat leaves the page's remaining identities
                    // unrecorded; the clone's identities are recorded below instead.
                    break;
                }
            }

            if (duplicateScopeIdentifiersFound)
            {
                // The clone gets a layout built from the original page and the clone, and takes
                // the original's index, so page order is unchanged.
                var clonedPage = pages[i].Clone(pages[i].ParentIdentity);
                clonedPage.SerializedLayout = serialisedLayoutProvider.DuplicateSerialisedLayout(pages[i], clonedPage);
                pages.RemoveAt(i);
                pages.Insert(i, clonedPage);
                // Recording the clone's identities lets the earlier pages still to be visited be
                // checked against them.
                foreach (var display in clonedPage.Displays)
                {
                    existingScopeIds.Add(display.Identity);
                }
            }
        }

        workbook.Pages = pages;
    }

    private void ClearUpFilterProviders(
        Workbook workbook,
        string filter,
        IReadOnlyDictionary<string, bool> validDisplays)
    {
        // Identities of matching displays, both directly on a page and one level of child
        // displays, form the set of scopes whose filters are kept; repeats are only logged.
        var existingScopeIds = new HashSet<string>();

        foreach (var page in workbook.Pages)
        {
            foreach (var display in page.Displays)
            {
                if (validDisplays.TryGetValue(display.DisplayType, out _))
                {
                    if (!existingScopeIds.Contains(display.Identity))
                    {
                        existingScopeIds.Add(display.Identity);
                    }
                    else
                    {
                        this.logger.Warning(
                            string.Format(
                                PlatformResources.WorkbookSerializerDuplicateScopeIdentifier,
                                display.Identity));
                    }
                }

                foreach (var childDisplay in display.Displays)
                {
                    if (validDisplays.TryGetValue(childDisplay.DisplayType, out _))
                    {
                        if (!existingScopeIds.Contains(childDisplay.Identity))
                        {
                            existingScopeIds.Add(childDisplay.Identity);
                        }
                        else
                        {
                            this.logger.Warning(
                                string.Format(
                                    PlatformResources.WorkbookSerializerDuplicateScopeIdentifier,
                                    childDisplay.Identity));
                        }
                    }
                }
            }
        }

        // The filter section is stored as a serialised string under the given key, read with an
        // empty default.
        var rawContents = workbook.GetValue(filter, string.Empty);
        var filters = new SerializableFilterConfiguration();
        filters.FromSerializableInstance(rawContents);
        // When there are as many stored filters as matching displays, the section is left as it is
        // and nothing is written back.
        if (existingScopeIds.Count == filters.Filters.Count)
        {
            logger.Trace($"ClearUpFilterProviders {filter} Displays {existingScopeIds.Count}, Filters {filters.Filters.Count}");
            return;
        }

        // Each stored DTO is loaded into a GroupedFiltersConfiguration, constructed with false for
        // the global entry and true for every other key, and written back with ToDto below.
        var allFilters = filters.Filters.ToDictionary(
            x => x.Key,
            x =>
            {
                var tmp = new GroupedFiltersConfiguration(x.Key != Api.Data.Filter.GroupedFiltersConstants.GlobalFiltersId);
                tmp.FromDto(x.Value);

                return tmp;
            });

        var validFilters = new Dictionary<string, GroupedFiltersConfigurationDto>();
        // Only filters keyed by a collected display identity survive, plus the global entry. For
        // example, with displays A and B and stored filters A, C and global, the counts 2 and 3
        // differ, so A and global are written back.
        foreach (var displayId in existingScopeIds)
        {
            if (allFilters.TryGetValue(displayId, out var existingFilter))
            {
                validFilters.Add(displayId, existingFilter.ToDto());
            }
        }

        if (allFilters.TryGetValue(Api.Data.Filter.GroupedFiltersConstants.GlobalFiltersId, out var globalFilter))
        {
            validFilters.Add(Api.Data.Filter.GroupedFiltersConstants.GlobalFiltersId, globalFilter.ToDto());
        }

        filters = new SerializableFilterConfiguration
        {
            Filters = validFilters,
        };

        workbook.SetValue(filter, filters.ToSerializableInstance());
        logger.Trace($"ClearUpFilterProviders {filter} Displays {existingScopeIds.Count}, Filters {allFilters.Count} Valid {validFilters.Count}");
    }

    private static void FixPropertyGuids(Workbook workbook)
    {
        // When XAxisMappings is null nothing is done; any property whose CurrentValue parses as a
        // Guid gets the parsed Guid assigned to CurrentValueByType.
        var properties = workbook.XAxisMappings?.SelectMany(x => x.Properties) ?? new List<ModelProperty>();
        foreach (var property in properties)
        {
            if (Guid.TryParse(property.CurrentValue, out var guid))
            {
                property.CurrentValueByType = guid;
            }
        }
    }

    private static void RemapParameterIdentifier(ModelAdapter model)
    {
        // A null identifier is left as it is.
        if (model.Identifier == null)
        {
            return;
        }

        // Identifiers are rewritten by suffix. One ending in ":FunctionParameters" gets
        // ":Functions" instead. One ending in ":VIRT" loses it and is moved to the "Virtual
        // Parameters" application, e.g. "Speed:VIRT" becomes "Speed".
        if (model.Identifier.EndsWith(":FunctionParameters", StringComparison.Ordinal))
        {
            model.Identifier = model.Identifier.Replace(":FunctionParameters", ":Functions");
        }

        if (model.Identifier.EndsWith(":VIRT", StringComparison.Ordinal))
        {
            model.Identifier = model.Identifier.Replace(":VIRT", "");
            model.ApplicationName = "Virtual Parameters";
        }
    }

    private static void RemapParameterIdentifiers(Workbook workbook)
    {
        // Covers parameter sets of displays directly on pages and their parameters, then the
        // workbook-level parameters; each model is wrapped so one routine edits both types.
        foreach (var parameterSet in workbook.Pages.SelectMany(x => x.Displays).SelectMany(x => x.ParameterSets))
        {
            RemapParameterIdentifier(new ModelAdapter(parameterSet));
            foreach (var parameter in parameterSet.Parameters)
            {
                RemapParameterIdentifier(new ModelAdapter(parameter));
            }
        }
        foreach (var parameter in workbook.Parameters)
        {
            RemapParameterIdentifier(new ModelAdapter(parameter));
        }
    }

    private static void RemoveNullParameterModels(Workbook workbook)
    {
        foreach (var parameterSet in workbook.Pages.SelectMany(x => x.Displays).SelectMany(x => x.ParameterSets))
        {
            if (parameterSet.Parameters.Capacity < parameterSet.Parameters.Count)
            {
                parameterSet.Parameters = new List<ParameterModel>(parameterSet.Parameters.GetRange(0, parameterSet.Parameters.Capacity));
            }

            // Strips null parameter models from each parameter set of displays directly on pages,
            // then from the workbook-level list.
            parameterSet.Parameters.RemoveNullEntries();
        }
        workbook.Parameters.RemoveNullEntries();
    }

    private static void RemoveRedundantRecorders(Workbook workbook)
    {
        // A workbook without sections, or without a Recorders section, is left unchanged.
        if (workbook.Sections == null || !workbook.Sections.TryGetValue("Recorders", out var recorders))
        {
            return;
        }

        // Walking backwards keeps the indices of settings not yet visited valid after RemoveAt;
        // settings without a Type value are kept.
        for (var i = recorders.Settings.Count - 1; i >= 0; i--)
        {
            if (recorders.Settings[i].Values.TryGetValue("Type", out var recorderTypeId))
            {
                if (string.Equals(recorderTypeId, LdfRecorderType, StringComparison.InvariantCultureIgnoreCase))
                {
                    recorders.Settings.RemoveAt(i);
                }

                if (string.Equals(recorderTypeId, AdfRecorderType, StringComparison.InvariantCultureIgnoreCase))
                {
                    recorders.Settings.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Gives one Identifier and ApplicationName view over either model type. The two constructors
    /// accept only ParameterModel or ParameterSetModel, which is why a model that is not a
    /// ParameterModel is cast to ParameterSetModel.
    /// </summary>
    private class ModelAdapter
    {
        private readonly object model;

        public ModelAdapter(ParameterModel model)
        {
            this.model = model;
        }

        public ModelAdapter(ParameterSetModel model)
        {
            this.model = model;
        }

        public string ApplicationName
        {
            get => model is ParameterModel parameter ? parameter.ApplicationName : ((ParameterSetModel)model).ApplicationName;
            set
            {
                if (model is ParameterModel parameter)
                {
                    parameter.ApplicationName = value;
                    return;
                }

                ((ParameterSetModel)model).ApplicationName = value;
            }
        }

        public string Identifier
        {
            get => model is ParameterModel parameter ? parameter.Identifier : ((ParameterSetModel)model).Identifier;
            set
            {
                if (model is ParameterModel parameter)
                {
                    parameter.Identifier = value;
                    return;
                }

                ((ParameterSetModel)model).Identifier = value;
            }
        }
    }
}
