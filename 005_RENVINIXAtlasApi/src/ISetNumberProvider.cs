namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Hands out the set numbers of session containers and recorders.
    /// </summary>
    public interface ISetNumberProvider
    {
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
