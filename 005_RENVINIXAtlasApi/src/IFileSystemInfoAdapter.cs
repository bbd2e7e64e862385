using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A file as the folder browsers list it.
    /// </summary>
    public interface IFileSystemInfoAdapter
    {
        DateTime CreationTime { get; }

        DateTime LastAccessTime { get; }

        DateTime LastWriteTime { get; }

        string Name { get; }

        string Path { get; }
    }
}
