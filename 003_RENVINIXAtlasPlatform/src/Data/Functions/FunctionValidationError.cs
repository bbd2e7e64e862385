namespace RENVINIX.Atlas.Platform.Data.Functions
{
    using RENVINIX.Atlas.Api.Data.Functions;

    using MESL.SqlRace.Domain.Functions;

    /// <summary>
    /// An error returned when validating an implementation.
    /// </summary>
    internal sealed class FunctionValidationError : RENVINIX.Atlas.Api.Data.Functions.IFunctionValidationError, ISqlRaceWrapper<MESL.SqlRace.Domain.Functions.IFunctionValidationError>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionValidationError"/> class.
        /// </summary>
        /// <param name="sqlRaceFunctionValidationError">
        /// Initial value of <see cref="Internal"/>
        /// </param>
        public FunctionValidationError(MESL.SqlRace.Domain.Functions.IFunctionValidationError sqlRaceFunctionValidationError)
        {
            // Wraps an existing engine error; the other constructor builds the engine object
            // itself, so Internal is never left unset by either.
            this.Internal = sqlRaceFunctionValidationError;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionValidationError"/> class.
        /// </summary>
        /// <param name="errorId">Initial value of <see cref="ErrorId"/>.</param>
        /// <param name="errorText">Initial value of <see cref="ErrorText"/>.</param>
        public FunctionValidationError( uint errorId, string errorText )
        {
            this.Internal = new MESL.SqlRace.Domain.Functions.FunctionValidationError( errorId, errorText );
        }

        #region Properties

        /// <inheritdoc/>
        public uint ErrorId => this.Internal.ErrorId;

        /// <inheritdoc/>
        public string ErrorText => this.Internal.ErrorText;

        /// <inheritdoc/>
        public MESL.SqlRace.Domain.Functions.IFunctionValidationError Internal { get; }
        #endregion Properties
    }
}
