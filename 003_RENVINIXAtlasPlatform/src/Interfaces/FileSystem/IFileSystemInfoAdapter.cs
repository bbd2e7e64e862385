/*
 * Read-only file details: three timestamps, name and path; FileSystemInfoAdapter implements it.
 */
using System;

namespace RENVINIX.Atlas.Api
{
    public interface IFileSystemInfoAdapter
    {
        DateTime CreationTime { get; }

        DateTime LastAccessTime { get; }

        DateTime LastWriteTime { get; }

        string Name { get; }

        string Path { get; }
    }
}
