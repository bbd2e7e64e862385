/*
 * Base data access contract: disposable, reporting disposal, invalidation and parameter
 * identifier.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.ParameterDataAccess
{
    public interface IPdaAdapter : IDisposable
    {
        bool IsDisposed { get; }

        bool IsInvalidated { get; }

        string ParameterIdentifier { get; }
    }
}
