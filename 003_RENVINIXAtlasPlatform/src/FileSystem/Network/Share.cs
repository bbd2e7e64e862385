using System.IO;

namespace RENVINIX.Atlas.Platform.FileSystem.Network;

/// <summary>
/// One share offered by a network machine, addressed as \\server\name.
/// </summary>
internal sealed class Share
{
    public Share(string server, string netName, ShareType shareType)
    {
        Server = server.TrimStart('\\');
        NetName = netName;
        ShareType = shareType;
    }

    public string NetName { get; }

    public DirectoryInfo Root => new DirectoryInfo(@"\\" + Server + @"\" + NetName);

    public string Server { get; }

    public ShareType ShareType { get; }
}
