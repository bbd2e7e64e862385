/*
 * Extends an implementation definition with settable C# source text in FunctionCode.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface ICSharpFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        string FunctionCode { get; set; }
    }
}
