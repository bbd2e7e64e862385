using RENVINIX.Atlas.Api.Data.Functions;
using Csf = MESL.SqlRace.Domain.Functions.CSharp.CSharpFunctionConstants;
using Dnf = MESL.SqlRace.Domain.Functions.DotNet.DotNetFunctionConstants;
using FdlF = MESL.SqlRace.Domain.Functions.Fdl.FdlFunctionConstants;

using System;

namespace RENVINIX.Atlas.Platform.Data.Functions
{
    /// <summary>
    /// Constant names and identities given to interface users. The identities come from the library
    /// constants, so they always match the library's own values.
    /// </summary>
    internal sealed class FunctionConstants : IFunctionConstants
    {
        /// <summary>The unique identity for CSharp functions.</summary>
        public Guid CSharpUniqueId { get; } = Csf.UniqueId;

        /// <summary>The unique identity for DotNet functions.</summary>
        public Guid DotNetUniqueId { get; } = Dnf.UniqueId;

        /// <summary>The unique identity for FDL functions.</summary>
        public Guid FdlUniqueId { get; } = FdlF.UniqueId;

        /// <summary>The name of the function output values.</summary>
        public string FunctionOutputGroup { get; } = "FUNCTIONS_PARAMETER_OUTPUT";

        /// <summary>The name of the functions application.</summary>
        public string FunctionsApplication { get; } = "Functions";

        /// <summary>The name of the function input values.</summary>
        public string FunctionsGroup { get; } = "FUNCTIONS_PARAMETERS";

        /// <summary>The description for the functions parameter group.</summary>
        public string FunctionsGroupDescription { get; } = "Default function group";
    }
}
