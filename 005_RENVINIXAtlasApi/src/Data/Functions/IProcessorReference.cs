/*
 * Exposes a processor's name, argument count and description as read-only properties.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IProcessorReference
    {
        string Name { get; }
        int ArgumentCount { get; }
        string Description { get; }
    }
}
