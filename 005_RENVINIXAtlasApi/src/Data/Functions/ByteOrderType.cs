namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>Indicates the endian direction for reading this output from the machine data.</summary>
    public enum ByteOrderType
    {
        /// <summary>
        /// The 'big end' of the byte order, i.e. the most significant byte.
        /// </summary>
        BigEndian = 0,

        /// <summary>
        /// The 'little end' of the byte order, i.e. the least significant byte.
        /// </summary>
        LittleEndian = 1,
        // Names other versions use.
        Unknown = 2
    }
}
