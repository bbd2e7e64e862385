/*
 * Extends an implementation definition with settable Fdl code text in FunctionCode.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFdlFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        string FunctionCode { get; set; }
    }
}
