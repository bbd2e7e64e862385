namespace RENVINIX.Atlas.Platform.Data.Functions
{
    using RENVINIX.Atlas.Api.Data.Functions;

    using MESL.SqlRace.Domain.Functions;

    /// <inheritdoc cref="RENVINIX.Atlas.Api.Data.Functions.IProcessorReference"/>
    /// <remarks>
    /// This class wraps instances of <see cref="MESL.SqlRace.Domain.Functions.ProcessorReference"/>.
    /// </remarks>
    internal sealed class ProcessorReference : RENVINIX.Atlas.Api.Data.Functions.IProcessorReference, ISqlRaceWrapper<MESL.SqlRace.Domain.Functions.ProcessorReference>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorReference"/> class.
        /// </summary>
        /// <param name="sqlRaceProcessorReference">Initial value for <see cref="Internal"/>.</param>
        public ProcessorReference( MESL.SqlRace.Domain.Functions.ProcessorReference sqlRaceProcessorReference )
        {
            // Holds the engine reference; name, description and argument count are read from it on
            // each access.
            this.Internal = sqlRaceProcessorReference;
        }

        /// <inheritdoc/>
        public int ArgumentCount => this.Internal.ArgumentCount;

        /// <inheritdoc/>
        public string Description => this.Internal.Description;

        /// <inheritdoc/>
        public MESL.SqlRace.Domain.Functions.ProcessorReference Internal { get; }

        /// <inheritdoc/>
        public string Name => this.Internal.Name;
    }
}
