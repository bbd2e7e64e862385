/*
 * Declares the service that hands out composite and container adapters for a parameter identifier
 * and answers whether one is in error. It can also remove cached or in-error adapters for a
 * session key. The error check and both removals come in pairs, one overload for
 * CompositeSessionKey and one for CompositeSessionContainerKey.
 */
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data
{
    internal interface IPdaService
    {
        /// <summary>
        /// Reference counts are declared only for a CompositeSessionKey and parameter identifier
        /// pair; there is no container-key form.
        /// </summary>
        void DecrementRefCounter(CompositeSessionKey sessionKey, string parameterIdentifier);
        ICompositePdaAdapter GetCompositePda(CompositeSessionKey compositeSessionKey, string parameterDataAccessIdentifier);
        ICompositeContainerPdaAdapter GetContainerPda(CompositeSessionContainerKey compositeSessionContainerKey, string parameterDataAccessIdentifier);
        void IncrementRefCounter(CompositeSessionKey sessionKey, string parameterIdentifier);
        bool IsInError(CompositeSessionKey compositeSessionKey, string parameterDataAccessIdentifier);
        bool IsInError(CompositeSessionContainerKey compositeSessionContainerKey, string parameterDataAccessIdentifier);
        void RemoveFromCache(CompositeSessionKey compositeSessionKey);
        void RemoveFromCache(CompositeSessionContainerKey compositeSessionContainerKey);
        void RemoveInErrorPda(CompositeSessionKey compositeSessionKey);
        void RemoveInErrorPda(CompositeSessionContainerKey compositeSessionContainerKey);
    }
}
