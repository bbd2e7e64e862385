namespace RENVINIX.Atlas.Api.Presentation.FilterProviders
{
    /// <summary>
    /// The filter provider for session errors.
    /// </summary>
    public interface IErrorFilterProvider : IFilterProvider
    {
    }
}
