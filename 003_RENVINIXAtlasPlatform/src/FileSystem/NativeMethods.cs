/*
 * SHParseDisplayName turns a path into an item ID list pointer, which SHGetNameFromIDList then
 * names in the form picked by SIGDN; both return HRESULTs, zero on success, and the caller frees
 * the pidl.
 */
using System;
using System.Runtime.InteropServices;

namespace RENVINIX.Atlas.Platform.FileSystem
{
    /// <summary>
    /// Windows shell calls used to read a drive's display name.
    /// </summary>
    internal static class NativeMethods
    {
        internal enum SIGDN : uint
        {
            NORMALDISPLAY = 0x00000000,
            PARENTRELATIVEEDITING = 0x80031001
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern int SHParseDisplayName(string name, IntPtr bindingContext, out IntPtr pidl, uint sfgaoIn, out uint sfgaoOut);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern int SHGetNameFromIDList(IntPtr pidl, SIGDN sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string name);
    }
}
