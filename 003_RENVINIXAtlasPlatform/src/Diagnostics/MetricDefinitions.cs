/*
 * Supplies a fixed catalogue of timing metric definitions, one per static read-only property. Each
 * getter builds a new MetricDefinition and returns it as IMetricDefinition. The arguments are a
 * leading "ATLAS_" string that groups related metrics, a second string naming the metric, a
 * description, and a boolean flag. The class holds no state and caches nothing, so every property
 * read allocates a fresh object and no call order is required. Every description speaks of time
 * taken. The class is marked to be left out of code-coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
    /// <summary>
    /// Collection of Metric Definitions
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class MetricDefinitions
    {
        /// <summary>
        /// Add display definition details
        /// </summary>
        public static IMetricDefinition AddDisplay
        {
            // This getter runs on each access and allocates a new MetricDefinition, so two reads
            // of AddDisplay give two distinct objects. Code that needs a single instance across
            // several calls gets one only by storing the returned reference. The same holds for
            // every property in this class.
            get
            {
                // "ATLAS_Display" is shared with the other add, generate, duplicate and remove
                // display timings below, so selecting recorded metrics by this first string
                // gathers them together. The flag is true here, as it is for those entries.
                var definition = new MetricDefinition("ATLAS_Display", "AddDisplay",
                    "The time taken to add a display to a display group",true);

                // The local is returned through the IMetricDefinition property type, so callers
                // reach only the interface members and not the concrete MetricDefinition type.
                return definition;
            }
        }

        /// <summary>
        /// Add event display definition details
        /// </summary>
        public static IMetricDefinition AddEventDisplay
        {
            get
            {
                // This entry has the same first string and flag as AddDisplay. Its second string
                // matches the property name, so the property name can be used to find its recorded
                // output.
                var definition = new MetricDefinition("ATLAS_Display", "AddEventDisplay",
                    "The time taken add a event display",true);

                return definition;
            }
        }

        /// <summary>
        /// Add new page definition details
        /// </summary>
        public static IMetricDefinition AddNewPage
        {
            get
            {
                // Page operations such as AddNewPage, RemovePage, PageTransition,
                // GenerateNewPageModel and ParsePage use "ATLAS_Workbook", the same string as the
                // workbook load, save and parse timings, rather than a page-specific string.
                var definition = new MetricDefinition("ATLAS_Workbook", "AddNewPage",
                    "The time taken to add a new page",true);

                return definition;
            }
        }

        /// <summary>
        /// Add scatterplot display definition details
        /// </summary>
        public static IMetricDefinition AddScatterplotDisplay
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Display", "AddScatterplotDisplay",
                    "The time taken add a scatterplot display",true);

                return definition;
            }
        }

        /// <summary>
        /// Add waveform display definition details
        /// </summary>
        public static IMetricDefinition AddWaveformDisplay
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Display", "AddWaveformDisplay",
                    "The time taken to add a waveform display",true);

                return definition;
            }
        }

        /// <summary>
        /// Application shutdown definition details
        /// </summary>
        public static IMetricDefinition ApplicationShutdown
        {
            get
            {
                // ApplicationShutdown and ApplicationStartup share "ATLAS_Application" and the
                // true flag. They differ only in their second string and description.
                var definition = new MetricDefinition("ATLAS_Application", "ApplicationShutdown",
                    "The time taken for the application to shutdown.",true);

                return definition;
            }
        }

        /// <summary>
        /// Application startup definition details
        /// </summary>
        public static IMetricDefinition ApplicationStartup
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Application", "ApplicationStartup",
                    "The time taken for the application to startup.",true);

                return definition;
            }
        }

        /// <summary>
        /// Atlas tool plugin initialization definition details
        /// </summary>
        public static IMetricDefinition AtlasToolPluginInitialization
        {
            get
            {
                // The second string is "AtlasToolPluginInitialise", not the property name
                // AtlasToolPluginInitialization. Anything that matches recorded metrics by name
                // must use the string passed here. "ATLAS_System" appears in no other entry of
                // this class.
                var definition = new MetricDefinition("ATLAS_System", "AtlasToolPluginInitialise",
                    "Time taken to initialise Atlas Tool Plugins",true);

                return definition;
            }
        }

        /// <summary>
        /// Backfill Queue Optimisation definition details
        /// </summary>
        public static IMetricDefinition BackfillQueueOptimization
        {
            get
            {
                // Built with events off (false), unlike most definitions in this class,
                // as are the other data access round trip timings.
                var definition = new MetricDefinition("ATLAS_DataAccess", "BackfillQueueOptimization",
                    "The time taken optimize the backfill queue", false);

                return definition;
            }
        }

        /// <summary>
        /// Built alarm batch definition details
        /// </summary>
        public static IMetricDefinition BuildAlarmsBatch
        {
            get
            {
                // BuildAlarmsBatch sits under "ATLAS_Application" alongside startup and shutdown
                // rather than under a string of its own.
                var definition = new MetricDefinition("ATLAS_Application", "BuildAlarmsBatch",
                    "The time taken to build batch of alarms.",true);

                return definition;
            }
        }

        /// <summary>
        /// Build menu definition details
        /// </summary>
        public static IMetricDefinition BuildMenu
        {
            get
            {
                // "ATLAS_UI" groups BuildMenu with the four private timeline show and hide timings
                // at display and page level. All of them pass true.
                var definition = new MetricDefinition("ATLAS_UI", "BuildMenu", "The time taken build the menu from registered definitions",true);

                return definition;
            }
        }

        /// <summary>
        /// Create parameter group definition details
        /// </summary>
        public static IMetricDefinition CreateParameterGroupCache
        {
            get
            {
                // CreateParameterGroupCache uses "ATLAS_Session", as do GetParametersForGroup,
                // LoadParameterGroups and the two session controller sync timings. The parameter
                // load, merge and refresh timings use "ATLAS_ParameterBrowser" instead.
                var definition = new MetricDefinition("ATLAS_Session",
                    "CreateParameterGroupCache", "The time taken to create the parameter group cache for a sessions parameters.",true);

                return definition;
            }
        }

        /// <summary>
        /// Create workbook definition details
        /// </summary>
        public static IMetricDefinition CreateWorkbook
        {
            get
            {
                // CreateWorkbook, LoadWorkbook, ParseWorkbook, SaveWorkbook, SerialiseWorkbook and
                // DeserialiseWorkbook all share "ATLAS_Workbook" and pass true. They are told
                // apart only by their second string and description.
                var definition = new MetricDefinition("ATLAS_Workbook", "CreateWorkbook", "The time taken to create a workbook.",true);

                return definition;
            }
        }

        /// <summary>
        /// Deserialize workbook definition details
        /// </summary>
        public static IMetricDefinition DeserialiseWorkbook
        {
            get
            {
                // Deserialising is a separate definition from LoadWorkbook and ParseWorkbook, with
                // its own second string. Any recorded output for it stays apart from those even
                // though all three share a first string.
                var definition = new MetricDefinition("ATLAS_Workbook", "DeserialiseWorkbook",
                    "Time taken to Deserialise Workbook",true);

                return definition;
            }
        }

        /// <summary>
        /// Display hide private timeline definition details
        /// </summary>
        public static IMetricDefinition DisplayHidePrivateTimeline
        {
            get
            {
                // This is the hide counterpart of DisplayShowPrivateTimeline. The two differ only
                // in their second string and description. PageHidePrivateTimeline and
                // PageShowPrivateTimeline mirror the pair at page level under the same "ATLAS_UI"
                // string.
                var definition = new MetricDefinition("ATLAS_UI", "DisplayHidePrivateTimeline",
                    "The time taken to show a hide a private timeline at the display level",true);

                return definition;
            }
        }

        /// <summary>
        /// Display show private timeline definition details
        /// </summary>
        public static IMetricDefinition DisplayShowPrivateTimeline
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_UI", "DisplayShowPrivateTimeline",
                    "The time taken to show a private timeline at the display level",true);

                return definition;
            }
        }
        
        /// <summary>
        /// Duplicate display definition details
        /// </summary>
        public static IMetricDefinition DuplicateDisplay
        {
            get
            {
                // DuplicateDisplay keeps the "ATLAS_Display" string and true flag used for adding
                // and removing displays.
                var definition = new MetricDefinition("ATLAS_Display", "DuplicateDisplay", "The time taken to duplicate a display in the current page",true);

                return definition;
            }
        }

        /// <summary>
        /// Error filter display definition details
        /// </summary>
        public static IMetricDefinition ErrorFilterDisplay
        {
            get
            {
                // Built with events off (false), as are the other "display the ...
                // browser/editor/filter" timings.
                var definition = new MetricDefinition("ATLAS_ErrorFilter", "ErrorFilterDisplay",
                    "Time taken to display the error filter", false);

                return definition;
            }
        }

        /// <summary>
        /// Event filter display definition details
        /// </summary>
        public static IMetricDefinition EventFilterDisplay
        {
            get
            {
                // EventFilterDisplay uses "ATLAS_EventFilter", just as ErrorFilterDisplay uses
                // "ATLAS_ErrorFilter". Each of those strings appears only once in the class, so
                // each forms a group of one.
                var definition = new MetricDefinition("ATLAS_EventFilter", "EventFilterDisplay",
                    "Time taken to display the event filter", false);

                return definition;
            }
        }

        /// <summary>
        /// Filtering by search criteria definition details
        /// </summary>
        public static IMetricDefinition FilteringBySearchCriteria
        {
            get
            {
                // FilteringBySearchCriteria is the only entry under "ATLAS_Filtering" and passes
                // true. ParameterSelectionFiltering, which also times filtering, is grouped under
                // "ATLAS_ParameterBrowser" instead.
                var definition = new MetricDefinition("ATLAS_Filtering", "FilteringBySearchCriteria",
                    "The time taken for to filter a collection based on search criteria.",true);

                return definition;
            }
        }

        /// <summary>
        /// Function editor display definition details
        /// </summary>
        public static IMetricDefinition FunctionEditorDisplay
        {
            get
            {
                // "ATLAS_Functions" appears only in this entry.
                var definition = new MetricDefinition("ATLAS_Functions", "FunctionEditorDisplay",
                    "Time taken to display the function editor", false);

                return definition;
            }
        }

        /// <summary>
        /// Generate display definition details
        /// </summary>
        public static IMetricDefinition GenerateDisplay
        {
            get
            {
                // The second string is "CreateDisplay", not the property name GenerateDisplay.
                // Recorded output for this property must be looked up as "CreateDisplay". It is
                // also distinct from the workbook-level "CreateWorkbook".
                var definition = new MetricDefinition("ATLAS_Display", "CreateDisplay",
                    "The time taken to generate a display",true);

                return definition;
            }
        }

        /// <summary>
        /// Generate event display definition details
        /// </summary>
        public static IMetricDefinition GenerateEventDisplay
        {
            get
            {
                // GenerateEventDisplay records under "EventDisplayInitialise" and its description
                // speaks of initialising, so the property name and the recorded name differ. It
                // stays under "ATLAS_Display", while the scatterplot and waveform control
                // initialise timings use "ATLAS_Displays_Chart".
                var definition = new MetricDefinition("ATLAS_Display", "EventDisplayInitialise",
                    "Time taken to initialise the event display",true);

                return definition;
            }
        }

        /// <summary>
        /// Generate new page model definition details
        /// </summary>
        public static IMetricDefinition GenerateNewPageModel
        {
            get
            {
                // GenerateNewPageModel shares "ATLAS_Workbook" and the true flag with AddNewPage.
                // The two stay separate definitions with their own second strings.
                var definition = new MetricDefinition("ATLAS_Workbook", "GenerateNewPageModel",
                    "The time taken to generate a new page model",true);

                return definition;
            }
        }

        /// <summary>
        /// Generate scatterplot display definition details
        /// </summary>
        public static IMetricDefinition GenerateScatterplotDisplay
        {
            get
            {
                // Scatterplot generation stays under "ATLAS_Display", apart from
                // ScatterplotInitialise under "ATLAS_Displays_Chart". Selecting by either first
                // string alone therefore returns only one of the two scatterplot timings.
                var definition = new MetricDefinition("ATLAS_Display", "GenerateScatterplotDisplay",
                    "The time taken to generate a scatterplot",true);

                return definition;
            }
        }

        /// <summary>
        /// Generate waveform display definition details
        /// </summary>
        public static IMetricDefinition GenerateWaveformDisplay
        {
            get
            {
                // Waveform generation follows the scatterplot pattern above: "ATLAS_Display" here,
                // while WaveformInitialise is filed under "ATLAS_Displays_Chart".
                var definition = new MetricDefinition("ATLAS_Display", "GenerateWaveformDisplay",
                    "The time taken to generate a waveform",true);

                return definition;
            }
        }

        /// <summary>
        /// Get batch data roundtrip definition details
        /// </summary>
        public static IMetricDefinition GetBatchDataRoundTripTime
        {
            get
            {
                // Each RoundTripTime entry from here down to GetEventDataRoundTripTime uses
                // "ATLAS_DataAccess" and a second string equal to its property name. Each has a
                // description of the same "from the Point of a Query" form, and a new round trip
                // timing written the same way sits with them.
                var definition = new MetricDefinition("ATLAS_DataAccess", "GetBatchDataRoundTripTime",
                    "The time taken to get batched data from the Point of a Query.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get batch data statistics roundtrip definition details
        /// </summary>
        public static IMetricDefinition GetBatchDataStatisticsRoundTripTime
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_DataAccess", "GetBatchDataStatisticsRoundTripTime",
                    "The time taken to Get Batch Data Statistics from the Point of a Query.", false);

                return definition;
            }
        }


        /// <summary>
        /// Get Composite Data roundtrip definition details
        /// </summary>
        public static IMetricDefinition GetCompositeDataRoundTripTime
        {
            get
            {
                // Composite data keeps the same first string, flag and description form as the
                // plain data round trip. Only the second string and the wording of the description
                // tell it apart.
                var definition = new MetricDefinition("ATLAS_DataAccess", "GetCompositeDataRoundTripTime",
                    "The time taken to Get Composite Data from the Point of a Query.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get data roundtrip definition details
        /// </summary>
        public static IMetricDefinition GetDataRoundTripTime
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_DataAccess", "GetDataRoundTripTime",
                    "The time taken to Get Data from the Point of a Query.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get data samples roundtrip definition details
        /// </summary>
        public static IMetricDefinition GetDataSamplesRoundTripTime
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_DataAccess", "GetDataSamplesRoundTripTime",
                    "The time taken to Get Data Samples from the Point of a Query.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get data statistics roundtrip definition details
        /// </summary>
        public static IMetricDefinition GetDataStatisticsRoundTripTime
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_DataAccess", "GetDataStatisticsRoundTripTime",
                    "The time taken to Get Data Statistics from the Point of a Query.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get End of Straight Statistics roundtrip definition details
        /// </summary>
        public static IMetricDefinition GetEndOfStraightStatisticsRoundTripTime
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_DataAccess", "GetEndOfStraightStatisticsRoundTripTime",
                    "The time taken to Get End Of Straight Statistics from the Point of a Query.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get event data roundtrip definition details
        /// </summary>
        public static IMetricDefinition GetEventDataRoundTripTime
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_DataAccess", "GetEventDataRoundTripTime",
                    "The time taken to Get Event Data from the Point of a Query.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get next data from SQL Race API definition details
        /// </summary>
        public static IMetricDefinition GetNextDataSqlRace
        {
            get
            {
                // "ATLAS_DataAccess_SQL Race" contains a space and is passed exactly as written.
                // GetNextDataSqlRace, GetNextSamplesSqlRace and GetPreviousSamplesSqlRace are the
                // only entries using this string, and all three pass false.
                var definition = new MetricDefinition("ATLAS_DataAccess_SQL Race", "GetNextDataSqlRace",
                    "The time taken to call SQL Race API GetNextData.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get next samples from SQL Race API definition details
        /// </summary>
        public static IMetricDefinition GetNextSamplesSqlRace
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_DataAccess_SQL Race", "GetNextSamplesSqlRace",
                    "The time taken to call SQL Race API GetNextSamples.", false);

                return definition;
            }
        }

        /// <summary>
        /// Get parameters for group definition details
        /// </summary>
        public static IMetricDefinition GetParametersForGroup
        {
            get
            {
                // GetParametersForGroup sits under "ATLAS_Session" with true, next to
                // LoadParameterGroups and CreateParameterGroupCache rather than the parameter
                // browser entries.
                var definition = new MetricDefinition("ATLAS_Session", "GetParametersForGroup",
                    "The time taken to get parameters for the selected parameter group.",true);

                return definition;
            }
        }

        /// <summary>
        /// Get previous samples from SQL Race API definition details
        /// </summary>
        public static IMetricDefinition GetPreviousSamplesSqlRace
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_DataAccess_SQL Race", "GetPreviousSamplesSqlRace",
                    "The time taken to call SQL Race API GetPreviousSamples.", false);

                return definition;
            }
        }
        
        /// <summary>
        /// Load parameter groups definition details
        /// </summary>
        public static IMetricDefinition LoadParameterGroups
        {
            get
            {
                // LoadParameterGroups is filed under "ATLAS_Session" while LoadParameters is filed
                // under "ATLAS_ParameterBrowser". Two similarly named load timings therefore land
                // in different groups.
                var definition = new MetricDefinition("ATLAS_Session", "LoadParameterGroups",
                    "Time taken to load groups for active session",true);

                return definition;
            }
        }

        /// <summary>
        /// Load parameters definition details
        /// </summary>
        public static IMetricDefinition LoadParameters
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_ParameterBrowser", "LoadParameters",
                    "Time taken to load parameter for active session",true);

                return definition;
            }
        }

        /// <summary>
        /// Load recent workbooks definition details
        /// </summary>
        public static IMetricDefinition LoadRecentWorkbooks
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Workbook", "LoadRecentWorkbooks",
                    "Time taken to enumerate all the recently loaded workbooks",true);

                return definition;
            }
        }

        /// <summary>
        /// Load session to slot definition details
        /// </summary>
        public static IMetricDefinition LoadSessionToSlot
        {
            get
            {
                // LoadSessionToSlot shares "ATLAS_DataAccess" with the round trip timings but
                // passes true. The flag is therefore chosen per entry and does not follow from the
                // first string.
                var definition = new MetricDefinition("ATLAS_DataAccess", "LoadSessionToSlot",
                    "The time taken to load a Data Set to a session slot.",true);

                return definition;
            }
        }

        /// <summary>
        /// Load session to slot with associates definition details
        /// </summary>
        public static IMetricDefinition LoadSessionToSlotWithAssociates
        {
            get
            {
                // The with-associates variant differs from LoadSessionToSlot only in its second
                // string and description. The first string and true flag are the same.
                var definition = new MetricDefinition("ATLAS_DataAccess", "LoadSessionToSlotWithAssociates",
                    "The time taken to load a Data Set to a session slot with associates.",true);
                
                return definition;
            }
        }

        /// <summary>
        /// Load slow row parameters definition details
        /// </summary>
        public static IMetricDefinition LoadSlowRowParameters
        {
            get
            {
                // Slow row parameter loading shares "ATLAS_ParameterBrowser" and true with
                // LoadParameters and LoadUnassignedParameters.
                var definition = new MetricDefinition("ATLAS_ParameterBrowser", "LoadSlowRowParameters",
                    "Time taken to load slow row parameters for active session",true);

                return definition;
            }
        }

        /// <summary>
        /// Load unassigned parameters definition details
        /// </summary>
        public static IMetricDefinition LoadUnassignedParameters
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_ParameterBrowser", "LoadUnassignedParameters",
                    "Time taken to load unassigned parameters for active session",true);

                return definition;
            }
        }

        /// <summary>
        /// Load workbook definition details
        /// </summary>
        public static IMetricDefinition LoadWorkbook
        {
            get
            {
                // LoadWorkbook times loading one workbook. LoadRecentWorkbooks, under the same
                // string, times enumerating the recent list, so the two cover different steps.
                var definition = new MetricDefinition("ATLAS_Workbook", "LoadWorkbook", "The time taken to load a workbook.",true);

                return definition;
            }
        }

        /// <summary>
        /// Merge parameter groups definition details
        /// </summary>
        public static IMetricDefinition MergeParameterGroups
        {
            get
            {
                // MergeParameterGroups is described as working on a composite session container,
                // as are RefreshParameterGroups and RefreshParameters under the same first string.
                var definition = new MetricDefinition("ATLAS_ParameterBrowser", "MergeParameterGroups",
                    "Time taken to merge parameter groups for a composite session container",true);

                return definition;
            }
        }

        /// <summary>
        /// Page hide private timeline definition details
        /// </summary>
        public static IMetricDefinition PageHidePrivateTimeline
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_UI", "PageHidePrivateTimeline",
                    "The time taken to hide a private timeline at the page level",true);

                return definition;
            }
        }

        /// <summary>
        /// Page show private timeline definition details
        /// </summary>
        public static IMetricDefinition PageShowPrivateTimeline
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_UI", "PageShowPrivateTimeline",
                    "The time taken to show a private timeline at the page level",true);

                return definition;
            }
        }

        /// <summary>
        /// Page transition definition details
        /// </summary>
        public static IMetricDefinition PageTransition
        {
            get
            {
                // PageTransition times switching pages and is filed under "ATLAS_Workbook" with
                // the other page-level operations, not under "ATLAS_UI".
                var definition = new MetricDefinition("ATLAS_Workbook", "PageTransition",
                    "The time taken to switch between pages in a workbook",true);

                return definition;
            }
        }

        /// <summary>
        /// Parameter browser display definition details
        /// </summary>
        public static IMetricDefinition ParameterBrowserDisplay
        {
            get
            {
                // ParameterBrowserDisplay is the only "ATLAS_ParameterBrowser" entry that passes
                // false.
                var definition = new MetricDefinition("ATLAS_ParameterBrowser", "ParameterBrowserDisplay",
                    "Time taken to display the parameter browser", false);

                return definition;
            }
        }

        /// <summary>
        /// Parameter selection filtering definition details
        /// </summary>
        public static IMetricDefinition ParameterSelectionFiltering
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_ParameterBrowser", "ParameterSelectionFiltering",
                    "The time taken for a filter to be applied to the list of parameters.",true);

                return definition;
            }
        }

        /// <summary>
        /// Parse workbook definition details
        /// </summary>
        public static IMetricDefinition ParseWorkbook
        {
            get
            {
                // ParseWorkbook, ParsePage and ParseDisplay all use "ATLAS_Workbook". Even the
                // display parse timing is absent when recorded metrics are selected by
                // "ATLAS_Display".
                var definition = new MetricDefinition("ATLAS_Workbook", "ParseWorkbook", "The time taken to parse a workbook.",true);

                return definition;
            }
        }
        
        /// <summary>
        /// Parse page definition details
        /// </summary>
        public static IMetricDefinition ParsePage
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Workbook", "ParsePage", "The time taken to parse a page.",true);

                return definition;
            }
        }

        /// <summary>
        /// Parse display definition details
        /// </summary>
        public static IMetricDefinition ParseDisplay
        {
            get
            {
                // ParseDisplay's second string matches its property name, unlike GenerateDisplay,
                // whose recorded name is "CreateDisplay".
                var definition = new MetricDefinition("ATLAS_Workbook", "ParseDisplay", "The time taken to parse a display.",true);

                return definition;
            }
        }

        /// <summary>
        /// Refresh parameter groups definition details
        /// </summary>
        public static IMetricDefinition RefreshParameterGroups
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_ParameterBrowser", "RefreshParameterGroups",
                    "Time taken to refresh parameter groups for selected composite session.",true);

                return definition;
            }
        }

        /// <summary>
        /// Refresh parameters definition details
        /// </summary>
        public static IMetricDefinition RefreshParameters
        {
            get
            {
                // RefreshParameters and RefreshParameterGroups share a first string, flag and
                // description form. They differ only in what is refreshed.
                var definition = new MetricDefinition("ATLAS_ParameterBrowser", "RefreshParameters",
                    "Time taken to refresh parameters for selected composite session.",true);

                return definition;
            }
        }

        /// <summary>
        /// Register session set consumers
        /// </summary>
        public static IMetricDefinition RegisterConsumer
        {
            get
            {
                // The property name, its summary and its description speak of registering
                // consumers. The recorded second string is "AddSessionSetController", so lookups
                // by recorded name must use that string.
                var definition = new MetricDefinition("ATLAS_DataAccess", "AddSessionSetController",
                    "The time taken to register consumers",true);

                return definition;
            }
        }

        /// <summary>
        /// Remove display definition details
        /// </summary>
        public static IMetricDefinition RemoveDisplay
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Display", "RemoveDisplay",
                    "The time taken to remove a display from a page",true);

                return definition;
            }
        }

        /// <summary>
        /// Remove display group
        /// </summary>
        public static IMetricDefinition RemoveDisplayGroup
        {
            get
            {
                // RemoveDisplayGroup is filed under "ATLAS_Workbook", while RemoveDisplay is filed
                // under "ATLAS_Display". Removing a display and removing its group are therefore
                // grouped apart.
                var definition = new MetricDefinition("ATLAS_Workbook", "RemoveDisplayGroup",
                    "The time taken to remove a displayGroup from a page group (includes removing a blank displayGroup)",true);

                return definition;
            }
        }

        /// <summary>
        /// Remove page definition details
        /// </summary>
        public static IMetricDefinition RemovePage
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Workbook", "RemovePage", "The time taken to remove a page",true);

                return definition;
            }
        }

        /// <summary>
        /// Save workbook definition details
        /// </summary>
        public static IMetricDefinition SaveWorkbook
        {
            get
            {
                // SaveWorkbook and SerialiseWorkbook are separate definitions under the same
                // string with true. Each returns its own new object.
                var definition = new MetricDefinition("ATLAS_Workbook", "SaveWorkbook", "The time taken to save a workbook.",true);

                return definition;
            }
        }

        /// <summary>
        /// Scatterplot initialise definition details
        /// </summary>
        public static IMetricDefinition ScatterplotInitialise
        {
            get
            {
                // "ATLAS_Displays_Chart" is used only by ScatterplotInitialise and
                // WaveformInitialise, which time control initialisation.
                var definition = new MetricDefinition("ATLAS_Displays_Chart", "ScatterplotInitialise",
                    "Time taken to initialise the Scatterplot control",true);

                return definition;
            }
        }

        /// <summary>
        /// Serialize workbook definition details
        /// </summary>
        public static IMetricDefinition SerialiseWorkbook
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Workbook", "SerialiseWorkbook",
                    "Time taken to Serialise Workbook",true);

                return definition;
            }
        }

        /// <summary>
        /// Session adapter conversion sync definition details
        /// </summary>
        public static IMetricDefinition SessionAdapterConversionSync
        {
            get
            {
                // The four session adapter sync entries share "ATLAS_SQL Race Adapter", which
                // contains spaces and is passed as written. All four pass true and differ only in
                // what their descriptions say is synchronised.
                var definition = new MetricDefinition("ATLAS_SQL Race Adapter", "SessionAdapterConversionSync",
                    "The time taken for the session adapter to synchronise conversions from the underlying SQL Race session.",true);

                return definition;
            }
        }

        /// <summary>
        /// Session adapter lap sync definition details
        /// </summary>
        public static IMetricDefinition SessionAdapterLapSync
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_SQL Race Adapter", "SessionAdapterLapSync",
                    "The time taken for the session adapter to synchronise laps from the underlying SQL Race session.",true);

                return definition;
            }
        }

        /// <summary>
        /// Session adapter parameter group sync definition details
        /// </summary>
        public static IMetricDefinition SessionAdapterParameterGroupSync
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_SQL Race Adapter", "SessionAdapterParameterGroupSync",
                    "The time taken for the session adapter to synchronise parameter groups from the underlying SQL Race session.",true);

                return definition;
            }
        }

        /// <summary>
        /// Session adapter parameter sync definition details
        /// </summary>
        public static IMetricDefinition SessionAdapterParameterSync
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_SQL Race Adapter", "SessionAdapterParameterSync",
                    "The time taken for the session adapter to synchronise parameters from the underlying SQL Race session.",true);

                return definition;
            }
        }

        /// <summary>
        /// Session browser display definition details
        /// </summary>
        public static IMetricDefinition SessionBrowserDisplay
        {
            get
            {
                // SessionBrowserDisplay passes false, while SessionBrowserPopulation and
                // SessionsRefresh under the same "ATLAS_SessionBrowser" string pass true.
                var definition = new MetricDefinition("ATLAS_SessionBrowser", "SessionBrowserDisplay",
                    "Time taken to display the session browser", false);

                return definition;
            }
        }

        /// <summary>
        /// Session browser population definition details
        /// </summary>
        public static IMetricDefinition SessionBrowserPopulation
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_SessionBrowser", "SessionBrowserPopulation",
                    "The time taken to populate session browser with (filtered) sessions",true);

                return definition;
            }
        }

        /// <summary>
        /// Session configuration load time definition details
        /// </summary>
        public static IMetricDefinition SessionConfigurationLoadTime
        {
            get
            {
                // Built with events off (false), as are the other SQL Race adapter load
                // and unload timings, while the adapter sync timings pass true.
                var definition = new MetricDefinition("ATLAS_SQL Race Adapter", "SessionConfigurationLoadTime",
                    "The time taken to load a session configuration.", false);

                return definition;
            }
        }

        /// <summary>
        /// Session controller lap sync definition details
        /// </summary>
        public static IMetricDefinition SessionControllerLapSync
        {
            get
            {
                // The controller sync timings use "ATLAS_Session", while the adapter sync timings
                // use "ATLAS_SQL Race Adapter". Their descriptions place the controller step after
                // the adapter, since the controller synchronises from it.
                var definition = new MetricDefinition("ATLAS_Session", "SessionControllerLapSync",
                    "The time taken for the session controller to synchronise laps from the adapter.",true);

                return definition;
            }
        }

        /// <summary>
        /// Session controller parameter sync definition details
        /// </summary>
        public static IMetricDefinition SessionControllerParameterSync
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_Session", "SessionControllerParameterSync",
                    "The time taken for the session controller to synchronise parameters from the adapter.",true);

                return definition;
            }
        }

        /// <summary>
        /// Session load time definition details
        /// </summary>
        public static IMetricDefinition SessionLoadTime
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_SQL Race Adapter", "SessionLoadTime",
                    "The time taken to load a session.", false);

                return definition;
            }
        }

        /// <summary>
        /// Session load workflow time definition details
        /// </summary>
        public static IMetricDefinition SessionLoadWorkflowTime
        {
            get
            {
                var definition = new MetricDefinition("ATLAS_SQL Race Adapter", "SessionLoadWorkflowTime",
                    "The time taken to execute session load workflow.", false);

                return definition;
            }
        }

        /// <summary>
        /// Sessions refresh definition details
        /// </summary>
        public static IMetricDefinition SessionsRefresh
        {
            get
            {
                // SessionsRefresh records under "SessionBrowserRefresh", not its own property
                // name, so lookups must use that string.
                var definition = new MetricDefinition("ATLAS_SessionBrowser", "SessionBrowserRefresh",
                    "The time taken to refresh the sessions in the session browser",true);

                return definition;
            }
        }

        /// <summary>
        /// Session unload time definition details
        /// </summary>
        public static IMetricDefinition SessionUnloadTime
        {
            get
            {
                // SessionUnloadTime under "ATLAS_SQL Race Adapter" with false is a separate
                // definition from UnloadSession, which uses "ATLAS_DataAccess" with true. Both
                // time unloading a session but are grouped and flagged differently.
                var definition = new MetricDefinition("ATLAS_SQL Race Adapter", "SessionUnloadTime",
                    "The time taken to unload a session.", false);

                return definition;
            }
        }

        /// <summary>
        /// Set timebase round trip definition details
        /// </summary>
        public static IMetricDefinition TimelineSetTimebaseRoundTrip
        {
            get
            {
                // The description speaks of the range navigator, yet the entry is filed with the
                // data access round trips under "ATLAS_DataAccess" and passes false like them.
                var definition = new MetricDefinition("ATLAS_DataAccess", "TimelineSetTimebaseRoundTrip",
                    "The time taken to request data from changing range navigator", false);

                return definition;
            }
        }

        /// <summary>
        /// Unload session definition details
        /// </summary>
        public static IMetricDefinition UnloadSession
        {
            get
            {
                // UnloadSession passes true although it shares "ATLAS_DataAccess" with the round
                // trip timings that pass false.
                var definition = new MetricDefinition("ATLAS_DataAccess", "UnloadSession",
                    "The time taken unload a session",true);

                return definition;
            }
        }

        /// <summary>
        /// Waveform event marker refresh definition details
        /// </summary>
        public static IMetricDefinition WaveformEventMarkerRefresh
        {
            get
            {
                // WaveformEventMarkerRefresh is the only "ATLAS_Display" entry that passes false.
                // Every other display add, generate, duplicate and remove timing passes true.
                var definition = new MetricDefinition("ATLAS_Display", "WaveformEventMarkerRefresh",
                    "Time taken to refresh waveform event markers", false);

                return definition;
            }
        }

        /// <summary>
        /// Waveform initialise definition details
        /// </summary>
        public static IMetricDefinition WaveformInitialise
        {
            get
            {
                // WaveformInitialise pairs with ScatterplotInitialise under "ATLAS_Displays_Chart"
                // and is kept apart from GenerateWaveformDisplay under "ATLAS_Display".
                var definition = new MetricDefinition("ATLAS_Displays_Chart", "WaveformInitialise",
                    "Time taken to initialise the Waveform control",true);

                return definition;
            }
        }

        /// <summary>
        /// Synchronize composite session container parameters definition details
        /// </summary>
        public static IMetricDefinition SynchroniseCompositeSessionContainerParameters
        {
            get
            {
                // "ATLAS_Parameters" appears only in this entry. It is distinct from both
                // "ATLAS_ParameterBrowser" and "ATLAS_Session", so this timing groups with neither
                // set of parameter metrics.
                var definition = new MetricDefinition("ATLAS_Parameters", "SynchroniseCompositeSessionContainerParameters",
                    "Time taken to synchronise the ParameterSetControllers with the CompositeSessionController",true);

                return definition;
            }
        }
    }
}
