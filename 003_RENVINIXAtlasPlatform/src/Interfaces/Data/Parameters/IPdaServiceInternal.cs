/*
 * Extends the public parameter data access service with two removal operations, each overloaded to
 * take either a single composite session key or a whole container key.
 */
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Parameters
{
    internal interface IPdaServiceInternal : IPdaService
    {
        void RemoveFromCache(CompositeSessionKey compositeSessionKey);
        void RemoveFromCache(CompositeSessionContainerKey compositeSessionContainerKey);

        /// <summary>
        /// Mirrors RemoveFromCache, with the same two key overloads.
        /// </summary>
        void RemoveInErrorPda(CompositeSessionKey compositeSessionKey);
        void RemoveInErrorPda(CompositeSessionContainerKey compositeSessionContainerKey);
    }
}
