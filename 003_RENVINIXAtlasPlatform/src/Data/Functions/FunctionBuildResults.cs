/*
 * Holds build errors and warnings in two mutable lists that callers fill.
 */
using RENVINIX.Atlas.Api.Data.Functions;

using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
    internal sealed class FunctionBuildResults : IFunctionBuildResults
    {
        /// <summary>
        /// Builds a new snapshot list on each read, errors first and then warnings, so later
        /// additions to either list are not reflected in it.
        /// </summary>
        public IReadOnlyList<IFunctionBuildError> ErrorsAndWarnings
        {
            get
            {
                return Errors.Concat(Warnings).ToList();
            }
        }

        public IList<IFunctionBuildError> Errors { get; } = new List<IFunctionBuildError>();

        public IList<IFunctionBuildError> Warnings { get; } = new List<IFunctionBuildError>();
    }
}
