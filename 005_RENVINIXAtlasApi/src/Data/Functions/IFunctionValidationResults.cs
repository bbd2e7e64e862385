/*
 * Holds validation errors alongside an IFunctionBuildResults.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionValidationResults
    {
        IFunctionBuildResults BuildResults { get; }
        IList<IFunctionValidationError> Errors { get; }
    }
}
