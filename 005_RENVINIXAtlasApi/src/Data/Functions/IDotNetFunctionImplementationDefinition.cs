/*
 * Attaches a settable IDotNetFunction instance as the function's implementation.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IDotNetFunctionImplementationDefinition : IFunctionImplementationDefinition
    {
        IDotNetFunction Function { get; set; }
    }
}
