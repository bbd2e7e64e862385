/*
 * Creates a data access adapter of type T from an identifier string.
 */
namespace RENVINIX.Atlas.Api.Data.ParameterDataAccess
{
    public interface IPdaAdapterProvider<T> where T : IPdaAdapter
    {
        T CreateParameterDataAccess(string identifier);
    }
}
