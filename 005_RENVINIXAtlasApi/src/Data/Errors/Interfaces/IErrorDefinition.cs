/*
 * Describes one error by name, group, description and bit index, with separate current and logged
 * identifiers, filter identifiers and a unique filter key.
 */
namespace RENVINIX.Atlas.Api.Data.Errors.Interfaces
{
    public interface IErrorDefinition
    {
        string CurrentIdentifier { get; }
        string Description { get; }
        string Group { get; }
        string LoggedIdentifier { get; }
        string Name { get; }
        int Bit { get; }
        string ErrorId { get; }
        string CurrentFilterIdentifier { get; }
        string LoggedFilterIdentifier { get; }
        string UniqueErrorDefinitionFilterKey { get; }
    }
}
