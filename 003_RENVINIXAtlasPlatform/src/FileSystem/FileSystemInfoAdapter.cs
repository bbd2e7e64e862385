/*
 * Implements IFileSystemInfoAdapter with public setters, so whoever builds it fills every
 * property; nothing is read from disk, and an unset time stays DateTime.MinValue.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    /// <summary>
    /// A plain settable holder for file details.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class FileSystemInfoAdapter : IFileSystemInfoAdapter
    {
        public DateTime CreationTime { get; set; }

        public DateTime LastAccessTime { get; set; }

        public DateTime LastWriteTime { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }
    }
}
