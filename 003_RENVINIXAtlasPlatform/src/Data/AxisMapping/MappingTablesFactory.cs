/*
 * Builds the lap-based mapping tables for an x-axis mapping and a composite session container. It
 * passes along the timestamp service, timer factory, logger and store factory it received when it
 * was constructed.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Timers;
using RENVINIX.Atlas.Platform.Data.AxisMapping.OutputOverRange;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal sealed class MappingTablesFactory : IMappingTablesFactory
    {
        private readonly ILogger logger;
        private readonly ITimerFactory timerFactory;
        private readonly ITimestampService timestampService;
        private readonly ILapBasedMappingTablesInfoStoreFactory lapBasedMappingTablesStoreFactory;

        public MappingTablesFactory(ITimestampService timestampService, ITimerFactory timerFactory, ILogger logger,  ILapBasedMappingTablesInfoStoreFactory lapBasedMappingTablesStoreFactory)
        {
            this.timestampService = timestampService;
            this.timerFactory = timerFactory;
            this.logger = logger;
            this.lapBasedMappingTablesStoreFactory = lapBasedMappingTablesStoreFactory;
        }

        /// <summary>
        /// Each call creates a new range function factory and a new function store, so each set of
        /// mapping tables gets its own instances of both rather than sharing them with sets made by
        /// earlier calls.
        /// </summary>
        public IMappingTables Create(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController)
            => new LapBasedMappingTables(xAxisMapping, compositeSessionContainerController, timestampService, timerFactory, logger, lapBasedMappingTablesStoreFactory, new AxisMappingOutputOverRangeFuncFactory(), new AxisMappingOutputOverRangeFuncStore());
    }
}
