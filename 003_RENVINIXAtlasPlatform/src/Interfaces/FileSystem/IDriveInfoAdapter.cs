/*
 * Read-only view of a drive: name, volume label, root folder adapter.
 */
namespace RENVINIX.Atlas.Api
{
    public interface IDriveInfoAdapter
    {
        string Name { get; }

        string VolumeLabel { get; }

        IDirectoryInfoAdapter RootDirectory { get; }
    }
}
