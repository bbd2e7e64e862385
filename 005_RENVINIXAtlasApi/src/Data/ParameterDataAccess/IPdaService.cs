using RENVINIX.Atlas.Api.Data.Parameters;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.ParameterDataAccess
{
    /// <summary>
    /// Entry point for getting data access adapters and formatting parameter values.
    /// </summary>
    public interface IPdaService
    {
        ICompositePdaAdapter GetCompositePda(CompositeSessionKey compositeSessionKey, string parameterIdentifier);

        ICompositeContainerPdaAdapter GetContainerPda(CompositeSessionContainerKey compositeSessionContainerKey, IParameterSetController parameterSetController);

        bool IsInError(CompositeSessionKey compositeSessionKey, string parameterDataAccessIdentifier);

        bool IsInError(CompositeSessionContainerKey compositeSessionContainerKey, string parameterDataAccessIdentifier);

        string[] GetFormattedValues(IParameter parameter, double[] values);

        /// <summary>
        /// Returns timestamps between start and end at the given frequency.
        /// </summary>
        long[] TimestampsFor(long start, long end, double frequency);

        /// <summary>
        /// Drops the cached data access of a composite session or a container, so the next request
        /// rebuilds it.
        /// </summary>
        void RemoveFromCache(CompositeSessionKey compositeSessionKey);

        void RemoveFromCache(CompositeSessionContainerKey compositeSessionContainerKey);

        /// <summary>
        /// Drops only the data access entries that are in error.
        /// </summary>
        void RemoveInErrorPda(CompositeSessionKey compositeSessionKey);

        void RemoveInErrorPda(CompositeSessionContainerKey compositeSessionContainerKey);
    }
}
