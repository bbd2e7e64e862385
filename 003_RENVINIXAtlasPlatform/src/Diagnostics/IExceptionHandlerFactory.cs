/*
 * Creates an exception handler through a single Create call.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics;

public interface IExceptionHandlerFactory
{
    IExceptionHandler Create();
}
