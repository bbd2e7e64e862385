namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The set numbers of composite session containers.
    /// </summary>
    public interface ICompositeSessionContainerNumberProvider : ISetNumberProvider
    {
    }
}
