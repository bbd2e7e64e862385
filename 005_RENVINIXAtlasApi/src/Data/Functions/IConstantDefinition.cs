/*
 * Describes a named constant whose value is a string, typed by ConstantType and ConstantValueType.
 */
namespace RENVINIX.Atlas.Api.Data.Functions
{
    public interface IConstantDefinition
    {
        string Name { get; }
        ConstantType Type { get; }
        string Value { get; }
        ConstantValueType ValueType { get; }
    }
}
