/*
 * Factory contract that creates one key handling service per view model id.
 */
namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public interface IKeyHandlingServiceFactory
    {
        IKeyHandlingService Create(System.Guid viewModelId);
    }
}
