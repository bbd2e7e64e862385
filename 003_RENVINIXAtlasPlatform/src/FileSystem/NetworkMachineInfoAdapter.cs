/*
 * Holds a machine's name and root directory adapter, both set only by the constructor because
 * their setters are private.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    [ExcludeFromCodeCoverage]
    internal sealed class NetworkMachineInfoAdapter : INetworkMachineInfoAdapter
    {
        public NetworkMachineInfoAdapter(string name, IDirectoryInfoAdapter rootDirectory)
        {
            this.Name = name;
            this.RootDirectory = rootDirectory;
        }

        public string Name { get; private set; }

        public IDirectoryInfoAdapter RootDirectory { get; private set; }
    }
}
