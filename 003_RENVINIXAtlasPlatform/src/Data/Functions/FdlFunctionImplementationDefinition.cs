/*
 * Adapts a library FDL implementation definition to the API interface; every property reads or
 * writes the wrapped object, so nothing is cached here.
 */
using RENVINIX.Atlas.Api.Data.Functions;
using System;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
    internal sealed class FdlFunctionImplementationDefinition : IFdlFunctionImplementationDefinition, ISqlRaceWrapper<MESL.SqlRace.Domain.Functions.Fdl.IFdlFunctionImplementationDefinition>
    {
        public FdlFunctionImplementationDefinition(MESL.SqlRace.Domain.Functions.Fdl.IFdlFunctionImplementationDefinition sqlRaceFdlFunctionImplementationDefinition)
        {
            Internal = sqlRaceFdlFunctionImplementationDefinition;
        }

        public string FunctionCode
        {
            get
            {
                return Internal.FunctionCode;
            }
            // Writes through to the wrapped definition, so anything else holding Internal sees the
            // new code.
            set
            {
                Internal.FunctionCode = value;
            }
        }

        /// <summary>
        /// No setter here, so the id can only change on the wrapped object.
        /// </summary>
        public Guid ImplementationId
        {
            get
            {
                return Internal.ImplementationId;
            }
        }

        public MESL.SqlRace.Domain.Functions.Fdl.IFdlFunctionImplementationDefinition Internal
        {
            get;
        }
    }
}
