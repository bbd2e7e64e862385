/*
 * Read-only description of a drive, holding its name, volume label and root directory, all fixed
 * at construction and exposed through IDriveInfoAdapter.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [ExcludeFromCodeCoverage]
    internal sealed class DriveInfoAdapter : IDriveInfoAdapter
    {
        public DriveInfoAdapter(string name, string volumeLabel, IDirectoryInfoAdapter rootDirectory)
        {
            Name = name;
            VolumeLabel = volumeLabel;
            RootDirectory = rootDirectory;
        }

        public string Name { get; }

        public string VolumeLabel { get; }

        public IDirectoryInfoAdapter RootDirectory { get; }
    }
}
