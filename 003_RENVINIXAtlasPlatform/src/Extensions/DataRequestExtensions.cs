/*
 * Collects the composite session key of every parameter controller in a request's parameter set
 * into an array whose positions match the controllers' list indices.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Extensions
{
    public static class DataRequestExtensions
    {
        internal static CompositeSessionKey[] GetSessionIdentifiersFromRequest(this ICompositeDataRequest request)
        {
            CompositeSessionKey[] compositeSessionKeys = new CompositeSessionKey[request.ParameterSet.AvailableParameterControllers.Count];
            // Filling from the last index down still writes each key at its own controller's
            // index, so the order is preserved.
            for (int i = request.ParameterSet.AvailableParameterControllers.Count - 1; i >= 0; i--)
            {
                compositeSessionKeys[i] = request.ParameterSet.AvailableParameterControllers[i].CompositeSessionKey;
            }

            return compositeSessionKeys;
        }
    }
}
