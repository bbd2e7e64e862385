namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A drive and its root folder.
    /// </summary>
    public interface IDriveInfoAdapter
    {
        string Name { get; }

        IDirectoryInfoAdapter RootDirectory { get; }

        string VolumeLabel { get; }
    }
}
