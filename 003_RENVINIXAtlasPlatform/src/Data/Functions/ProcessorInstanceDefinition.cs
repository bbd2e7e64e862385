namespace RENVINIX.Atlas.Platform.Data.Functions
{
    using System;
    using System.Collections.Generic;

    using RENVINIX.Atlas.Api.Data.Functions;

    using MESL.SqlRace.Domain.Functions;

    /// <summary>
    /// An implementation of an instance of an individual processor definition.
    /// </summary>
    /// <remarks>
    /// This class wraps instances of <see cref="MESL.SqlRace.Domain.Functions.IProcessorInstanceDefinition"/>.
    /// </remarks>
    internal sealed class ProcessorInstanceDefinition : RENVINIX.Atlas.Api.Data.Functions.IProcessorInstanceDefinition, ISqlRaceWrapper<MESL.SqlRace.Domain.Functions.IProcessorInstanceDefinition>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorInstanceDefinition"/> class.
        /// </summary>
        /// <param name="sqlRaceProcessorInstanceDefinition">Initial value for <see cref="Internal"/>.</param>
        public ProcessorInstanceDefinition( MESL.SqlRace.Domain.Functions.IProcessorInstanceDefinition sqlRaceProcessorInstanceDefinition )
        {
            // All properties read through the wrapped definition on each access.
            this.Internal = sqlRaceProcessorInstanceDefinition;
        }

        /// <inheritdoc/>
        public List<string> InputParameterIdentifiers => this.Internal.InputParameterIdentifiers;

        /// <inheritdoc/>
        public MESL.SqlRace.Domain.Functions.IProcessorInstanceDefinition Internal { get; }

        /// <inheritdoc/>
        public Guid ProcessorUniqueIdentifier => this.Internal.ProcessorUniqueIdentifier;
    }
}
