/*
 * Lets a view model report which kind of loaded session it represents.
 */
namespace RENVINIX.Atlas.Api.Presentation
{
    public interface ILoadedSessionViewModelType
    {
        LoadedSessionViewModelType LoadedSessionViewModelType { get; }
    }
}
