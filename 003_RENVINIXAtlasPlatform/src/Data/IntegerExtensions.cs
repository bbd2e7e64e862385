/*
 * Extracts single bytes from the low 16 bits of an int: for 0x1234, HiByte gives 0x12 and LoByte
 * gives 0x34; higher bits are ignored.
 */
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Platform.Data
{
    internal static class IntegerExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte HiByte(this int value)
        {
            return (byte)((value >> 8) & 0xFF);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte LoByte(this int value)
        {
            return (byte)(value & 0xFF);
        }
    }
}
