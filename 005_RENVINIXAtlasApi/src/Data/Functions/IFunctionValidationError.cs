/*
 * A validation message with a uint ErrorId and its text.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IFunctionValidationError
    {
        uint ErrorId { get; }
        string ErrorText { get; }
    }
}
