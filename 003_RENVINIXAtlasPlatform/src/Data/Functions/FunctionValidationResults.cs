namespace RENVINIX.Atlas.Platform.Data.Functions
{
    using System.Collections.Generic;

    using RENVINIX.Atlas.Api.Data.Functions;

    /// <summary>
    /// A descriptor of the various issues/problems discovered while validating an implementation.
    /// </summary>
    internal sealed class FunctionValidationResults : IFunctionValidationResults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionValidationResults"/> class.
        /// </summary>
        public FunctionValidationResults()
        {
        }

        /// <inheritdoc/>
        public IList<IFunctionValidationError> Errors { get; }  = new List<IFunctionValidationError>();

        /// <inheritdoc/>
        public IFunctionBuildResults BuildResults { get; set; }
    }
}
