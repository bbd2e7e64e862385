/*
 * Mutable holder for a directory's name, path and modification time, filled in by whoever builds
 * it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [ExcludeFromCodeCoverage]
    internal class DirectoryInfoAdapter : IDirectoryInfoAdapter
    {
        public DateTime DateModified { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }
    }
}
