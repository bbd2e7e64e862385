/*
 * Returns the current process id, and opens a file through the operating system shell so that
 * non-executable files open in their associated application.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform;

[ExcludeFromCodeCoverage]
internal sealed class SystemProcessService : ISystemProcessService
{
    public int GetCurrentProcessId()
    {
        return Process.GetCurrentProcess().Id;
    }

    public void Start(string fileName)
    {
        Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
    }
}
