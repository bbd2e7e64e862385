/*
 * Writes one value at a timestamp per call, with an overload for each of eight numeric types. The
 * argument's static type picks the overload; for example, Write(t, 5) binds to int.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IOutputData
    {
        void Write(long timestamp, sbyte value);
        void Write(long timestamp, byte value);
        void Write(long timestamp, float value);
        void Write(long timestamp, int value);
        void Write(long timestamp, uint value);
        void Write(long timestamp, short value);
        void Write(long timestamp, ushort value);
        void Write(long timestamp, double value);
    }
}
