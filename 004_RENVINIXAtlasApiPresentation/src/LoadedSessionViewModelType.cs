/*
 * The three kinds of loaded session view model, numbered from zero.
 */
namespace RENVINIX.Atlas.Api.Presentation
{
    public enum LoadedSessionViewModelType
    {
        CompositeSession,
        Session,
        AssociateSession
    }
}
