/*
 * One build message; IsWarning separates warnings from errors that share this type.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionBuildError
    {
        string ErrorText { get; }

        bool IsWarning { get; }
    }
}
