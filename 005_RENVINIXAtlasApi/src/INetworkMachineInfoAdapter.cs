namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A machine on the network and its root folder.
    /// </summary>
    public interface INetworkMachineInfoAdapter
    {
        string Name { get; }

        IDirectoryInfoAdapter RootDirectory { get; }
    }
}
