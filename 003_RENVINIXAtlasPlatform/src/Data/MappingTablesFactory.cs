namespace RENVINIX.Atlas.Platform.Data
{
    using System.Diagnostics.CodeAnalysis;
    using Api.AxisMapping;
    using Api.Data.Sessions;
    using Api.Diagnostics;
    using Api.Timers;
    using Interfaces.Data;

    /// <summary>
    /// Contains only construction, with no logic of its own to cover.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class MappingTablesFactory : IMappingTablesFactory
    {
        /// <summary>
        ///     The <see cref="ILogger" /> for this class.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        ///     The timer factory to use when debouncing updates.
        /// </summary>
        private readonly ITimerFactory timerFactory;

        /// <summary>
        ///     The time stamp service.
        /// </summary>
        private readonly ITimestampService timestampService;

        /// <summary>
        ///     Constructs an instance of <see cref="MappingTablesFactory" />.
        /// </summary>
        /// <param name="timestampService">The timestamp service.</param>
        /// <param name="timerFactory">the timer factory.</param>
        /// <param name="logger">The logger.</param>
        public MappingTablesFactory(ITimestampService timestampService, ITimerFactory timerFactory, ILogger logger)
        {
            this.timestampService = timestampService;
            this.timerFactory = timerFactory;
            this.logger = logger;
        }

        /// <summary>
        ///     Creates the lap based mapping tables.
        /// </summary>
        /// <param name="xAxisMapping">The x axis mapping that provides the scrollbar, lap and x-axis.</param>
        /// <param name="compositeSessionContainerController">The composite session container controller.</param>
        /// <returns>
        ///     <see cref="IMappingTables" />
        /// </returns>
        public IMappingTables Create(IXAxisMappingAdapter xAxisMapping,
                                     ICompositeSessionContainerController compositeSessionContainerController)
        {
            // Every call returns a new LapBasedMappingTables that shares this factory's timestamp
            // service, timer factory and logger.
            return new LapBasedMappingTables(xAxisMapping,
                                             compositeSessionContainerController,
                                             timestampService,
                                             timerFactory,
                                             logger);
        }
    }
}
