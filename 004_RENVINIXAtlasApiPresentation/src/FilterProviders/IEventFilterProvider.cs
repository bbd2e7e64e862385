namespace RENVINIX.Atlas.Api.Presentation.FilterProviders
{
    /// <summary>
    /// The filter provider for session events.
    /// </summary>
    public interface IEventFilterProvider : IFilterProvider
    {
    }
}
