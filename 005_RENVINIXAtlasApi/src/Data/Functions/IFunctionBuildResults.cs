/*
 * Holds build messages as mutable Errors and Warnings lists, plus a read-only ErrorsAndWarnings
 * list.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionBuildResults
    {
        IList<IFunctionBuildError> Errors { get; }
        IReadOnlyList<IFunctionBuildError> ErrorsAndWarnings { get; }
        IList<IFunctionBuildError> Warnings { get; }
    }
}
