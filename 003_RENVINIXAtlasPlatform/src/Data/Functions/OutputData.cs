namespace RENVINIX.Atlas.Platform.Data.Functions
{
    using RENVINIX.Atlas.Api.Data.Functions;

    using MESL.SqlRace.Domain.Functions;

    /// <summary>
    /// Implementation of <see cref="RENVINIX.Atlas.Api.Data.Functions.IOutputData" />
    /// </summary>
    /// <remarks>
    /// This class wraps <see cref="MESL.SqlRace.Domain.Functions.IOutputData" />, for the public API.
    /// </remarks>
    internal sealed class OutputData : RENVINIX.Atlas.Api.Data.Functions.IOutputData, ISqlRaceWrapper<MESL.SqlRace.Domain.Functions.IOutputData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputData"/> class.
        /// </summary>
        /// <param name="sqlRaceOutputData">Initial value of <see cref="Internal"/>.</param>
        public OutputData(MESL.SqlRace.Domain.Functions.IOutputData sqlRaceOutputData)
        {
            // Every Write overload passes straight through, so timestamp meaning and value
            // handling are decided by the wrapped output data.
            this.Internal = sqlRaceOutputData;
        }

        /// <inheritdoc/>
        public MESL.SqlRace.Domain.Functions.IOutputData Internal { get; }

        /// <inheritdoc/>
        public void Write( long timestamp, sbyte value )
        {
            // One overload per numeric type keeps the call from being widened to another type
            // before it reaches the engine.
            this.Internal.Write( timestamp, value );
        }

        /// <inheritdoc/>
        public void Write( long timestamp, byte value )
        {
            this.Internal.Write( timestamp, value );
        }

        /// <inheritdoc/>
        public void Write( long timestamp, float value )
        {
            this.Internal.Write( timestamp, value );
        }

        /// <inheritdoc/>
        public void Write( long timestamp, int value )
        {
            this.Internal.Write( timestamp, value );
        }

        /// <inheritdoc/>
        public void Write( long timestamp, uint value )
        {
            this.Internal.Write( timestamp, value );
        }

        /// <inheritdoc/>
        public void Write( long timestamp, short value )
        {
            this.Internal.Write( timestamp, value );
        }

        /// <inheritdoc/>
        public void Write( long timestamp, ushort value )
        {
            this.Internal.Write( timestamp, value );
        }

        /// <inheritdoc/>
        public void Write( long timestamp, double value )
        {
            this.Internal.Write( timestamp, value );
        }
    }
}
