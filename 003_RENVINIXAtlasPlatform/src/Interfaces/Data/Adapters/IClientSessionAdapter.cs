/*
 * Wraps a SqlRace client session that callers set and read back; the adapter is disposable.
 */
using MESL.SqlRace.Domain;
using System;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    interface IClientSessionAdapter: IDisposable
    {
        void SetClientSession(IClientSession clientSessionAdapter);
        IClientSession GetClientSession();
    }
}
