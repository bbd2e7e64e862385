using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Hands out the set numbers (1 to 22) that identify composite session containers; numbers
    /// held by recorders count as in use.
    /// </summary>
    public interface ISetNumberProvider
    {
        Guid Guid { get; }

        string[] GetAllSetNumbers();

        string[] GetAvailableSetNumbers();

        string[] GetAvailableSetNumbers(int setNumberToInclude);

        int[] GetInUsedSetNumbers();

        bool IsSetNumberInUse(int setNumber);

        bool IsSetNumberLocked(int setNumber);

        void ReleaseSetNumber(int setNumber);

        void Reset();

        int TakeNextSetNumber();

        void TakeSetNumber(int setNumber);
    }
}
