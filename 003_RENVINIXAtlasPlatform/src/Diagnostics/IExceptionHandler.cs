/*
 * Receives a callback when an operation throws an exception or succeeds.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics;

public interface IExceptionHandler
{
    void OnException(Exception exception);
    void OnSuccess();
}
