/*
 * A factory that creates an adapter of type T from a string identifier, where T can be any
 * IPdaAdapter.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    internal interface IPdaAdapterProvider<T> where T : IPdaAdapter
    {
        T CreateParameterDataAccess(string identifier);
    }
}
