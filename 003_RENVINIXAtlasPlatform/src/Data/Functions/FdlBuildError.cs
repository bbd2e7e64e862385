/*
 * Exposes a library FDL build error through the API build error interface, reading ErrorText and
 * IsWarning from the wrapped object on each access.
 */
using RENVINIX.Atlas.Api.Data.Functions;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
    internal sealed class FdlBuildError : IFunctionBuildError, ISqlRaceWrapper<MESL.SqlRace.Domain.Functions.Fdl.FdlBuildError>
    {
        public FdlBuildError(MESL.SqlRace.Domain.Functions.Fdl.FdlBuildError sqlRaceFdlBuildError)
        {
            Internal = sqlRaceFdlBuildError;
        }

        public string ErrorText
        {
            get
            {
                return Internal.ErrorText;
            }
        }

        /// <summary>
        /// Set once in the constructor and never replaced.
        /// </summary>
        public MESL.SqlRace.Domain.Functions.Fdl.FdlBuildError Internal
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
