/*
 * Adds a file target and archive size and count settings to ILogger. Each setter reports its
 * outcome as a bool.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    using RENVINIX.Atlas.Api.Core.Diagnostics;

    internal interface ILoggerInternal : ILogger
    {
        bool SetArchiveAboveSize(int size);

        bool SetFileTarget(string file);

        bool SetMaxArchiveFiles(int size);
    }
}
