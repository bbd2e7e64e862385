/*
 * Network share types as flags; Special is the int's top bit, set through an unchecked cast.
 */
namespace RENVINIX.Atlas.Platform.FileSystem.Network;

[Flags]
internal enum ShareType
{
    Disk = 0x00000000,
    Printer = 0x00000001,
    Device = 0x00000002,
    Ipc = 0x00000003,
    Special = unchecked((int)0x80000000)
}
