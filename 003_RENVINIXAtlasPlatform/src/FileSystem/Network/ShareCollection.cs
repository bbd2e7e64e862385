/*
 * Builds a snapshot of one server's shares: GetShares calls NetShareEnum once, copies each entry
 * into a managed Share and frees the native buffer. The private constructor leaves GetShares as
 * the only way to get one.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace RENVINIX.Atlas.Platform.FileSystem.Network;

/// <summary>
/// The shares of one machine, read through the Windows network API (NetShareEnum, level 1).
/// </summary>
internal sealed class ShareCollection : IEnumerable<Share>
{
    /// <summary>
    /// Minus one asks NetShareEnum to allocate room for every entry in one call, so no resume
    /// handle is needed.
    /// </summary>
    private const int MaxPreferredLength = -1;
    private const int NerrSuccess = 0;

    private readonly List<Share> shares = new List<Share>();

    private ShareCollection()
    {
    }

    /// <summary>
    /// Returns null when the shares cannot be read (unknown server, no access, or no network API
    /// on this system).
    /// </summary>
    public static ShareCollection GetShares(string server)
    {
        if (string.IsNullOrEmpty(server))
        {
            return null;
        }

        try
        {
            var buffer = IntPtr.Zero;
            try
            {
                var result = NetShareEnum(server, 1, out buffer, MaxPreferredLength, out var entriesRead, out _, IntPtr.Zero);
                if (result != NerrSuccess)
                {
                    return null;
                }

                var collection = new ShareCollection();
                // Entries sit back to back; with 64-bit pointers ShareInfo1 marshals to 24 bytes
                // (8, 4, 4 padding, 8), so entry 2 starts at buffer + 48.
                var size = Marshal.SizeOf<ShareInfo1>();
                for (var i = 0; i < entriesRead; i++)
                {
                    var info = Marshal.PtrToStructure<ShareInfo1>(buffer + i * size);
                    // PtrToStructure has already copied the strings into managed memory, so each
                    // Share outlives the freed buffer.
                    collection.shares.Add(new Share(server, info.NetName, (ShareType)info.ShareType));
                }

                return collection;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    NetApiBufferFree(buffer);
                }
            }
        }
        catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
        {
            // Only a missing DLL or entry point turns into null; any other exception reaches the
            // caller.
            return null;
        }
    }

    public IEnumerator<Share> GetEnumerator()
    {
        return shares.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
    private static extern int NetShareEnum(string serverName, int level, out IntPtr buffer, int preferredMaximumLength, out int entriesRead, out int totalEntries, IntPtr resumeHandle);

    [DllImport("netapi32.dll")]
    private static extern int NetApiBufferFree(IntPtr buffer);

    /// <summary>
    /// Field order matches level 1 of NetShareEnum (name, type, remark), the level passed above.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct ShareInfo1
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string NetName;
        public int ShareType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Remark;
    }
}
