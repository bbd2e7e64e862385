/*
 * A named constant whose Value is untyped and held as object.
 */
namespace RENVINIX.Atlas.Api.Data.Constants
{
    public interface IConstant
    {
        string Name { get; }
        object Value { get; }
    }
}
