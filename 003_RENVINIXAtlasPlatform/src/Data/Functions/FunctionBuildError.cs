/*
 * Wraps a library function build error for the API, either around an existing object or by
 * creating a new one from a message; ErrorText and IsWarning read from the wrapped object.
 */
using RENVINIX.Atlas.Api.Data.Functions;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
    internal sealed class FunctionBuildError : IFunctionBuildError, ISqlRaceWrapper<MESL.SqlRace.Domain.Functions.FunctionBuildError>
    {
        public FunctionBuildError(MESL.SqlRace.Domain.Functions.FunctionBuildError sqlRaceFunctionBuildError)
        {
            Internal = sqlRaceFunctionBuildError;
        }

        /// <summary>
        /// With isWarning true, the library's CreateWarning factory builds the object; with the
        /// default false, the plain library constructor is used.
        /// </summary>
        public FunctionBuildError(string message, bool isWarning = false)
        {
            if(isWarning)
            {
                Internal = MESL.SqlRace.Domain.Functions.FunctionBuildError.CreateWarning(message);
            }
            else
            {
                Internal = new MESL.SqlRace.Domain.Functions.FunctionBuildError(message);
            }
        }

        public string ErrorText
        {
            get
            {
                return Internal.ErrorText;
            }
        }

        public MESL.SqlRace.Domain.Functions.FunctionBuildError Internal
        {
            get;
        }

        public bool IsWarning
        {
            get
            {
                return Internal.IsWarning;
            }
        }
    }
}
