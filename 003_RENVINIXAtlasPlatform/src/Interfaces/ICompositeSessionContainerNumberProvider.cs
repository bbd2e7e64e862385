namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The part of the set number provider that numbers composite session containers.
    /// </summary>
    public interface ICompositeSessionContainerNumberProvider
    {
        bool IsSetNumberInUse(int setNumber);

        void ReleaseSetNumber(int setNumber);

        int TakeNextSetNumber();

        void TakeSetNumber(int setNumber);
    }
}
