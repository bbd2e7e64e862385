/*
 * Returns the current process id and starts a process from a file name.
 */
namespace RENVINIX.Atlas.Platform.Interfaces;

public interface ISystemProcessService
{
    int GetCurrentProcessId();

    void Start(string fileName);
}
