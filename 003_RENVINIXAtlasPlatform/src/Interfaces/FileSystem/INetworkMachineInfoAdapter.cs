/*
 * One network machine: its name and its root folder adapter.
 */
namespace RENVINIX.Atlas.Api
{
    public interface INetworkMachineInfoAdapter
    {
        string Name { get; }

        IDirectoryInfoAdapter RootDirectory { get; }
    }
}
