/*
 * Exposes get-only values for the function system: one Guid each for the CSharp, DotNet and Fdl
 * kinds, plus group and application names.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionConstants
    {
        Guid CSharpUniqueId { get; }
        Guid DotNetUniqueId { get; }
        Guid FdlUniqueId { get; }
        string FunctionOutputGroup { get; }
        string FunctionsApplication { get; }
        string FunctionsGroup { get; }
        string FunctionsGroupDescription { get; }
    }
}
