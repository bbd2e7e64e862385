namespace RENVINIX.Atlas.Automation.Api
{
    /// <summary>
    /// A set of services offered to automation clients, registered by the type it serves.
    /// </summary>
    public interface IAutomationServices
    {
    }
}
