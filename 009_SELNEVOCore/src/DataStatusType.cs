/*
 * Holds the status flags attached to each sample. Each base state has its own bit, so states can
 * be combined, and the aliases share values with those states, so they compare equal.
 */
using System;

namespace SELNEVO.Core
{
    [Flags]
    public enum DataStatusType : ushort
    {
        /// <summary>
        /// Zero means no bit is set, so Missing can only be tested by equality, not by masking.
        /// </summary>
        Missing = 0x00,
        Sample = 0x01,
        Default = 0x02,
        BeforeStart = 0x04,
        AfterEnd = 0x08,
        Incomplete = 0x10,
        Interpolated = 0x20,
        Pending = 0x40,
        Gap = 0x80,
        NoFurtherData = 0x100,
        CanNotFillRequest = 0x200,
        // Names other versions give the same states.
        OCS_DATA_VALID = Sample,
        Valid = Sample,
        ValueExists = Sample,
        Good = Sample,
        Pass = Sample,
        BeforeSessionStart = BeforeStart,
        AfterSessionEnd = AfterEnd
    }
}
