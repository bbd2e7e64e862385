/*
 * Extracts 16-bit words from the low 32 bits of a long: for 0x12345678, HiWord gives 0x1234 and
 * LoWord gives 0x5678; higher bits are ignored.
 */
using System.Runtime.CompilerServices;

namespace RENVINIX.Atlas.Platform.Data
{
    internal static class LongExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int HiWord(this long value)
        {
            return (int)((value >> 16) & 0xFFFF);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int LoWord(this long value)
        {
            return (int)(value & 0xFFFF);
        }
    }
}
