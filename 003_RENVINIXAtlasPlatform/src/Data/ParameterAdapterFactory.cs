/*
 * Wraps a SqlRace parameter in an adapter, choosing the adapter type from the parameter's runtime
 * type.
 */
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Data
{
    internal class ParameterAdapterFactory : IParameterAdapterFactory
    {
        public IParameterAdapter CreateAdapter(ParameterBase parameter)
        {
            // A null parameter yields a null adapter, so callers must check the result.
            if (parameter is null)
            {
                return null;
            }

            // Only virtual parameters get the virtual adapter; every other subclass gets the plain
            // one.
            return parameter is VirtualParameter
                ? new VirtualParameterAdapter(parameter) 
                : new ParameterAdapter(parameter);
        }
    }
}
