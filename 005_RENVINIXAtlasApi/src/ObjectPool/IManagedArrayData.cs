/*
 * Array data with a Guid identity, a Release method, a Released event and notice of disposal.
 */
using System;
using RENVINIX.Atlas.Api.Core.System;

namespace RENVINIX.Atlas.Api.ObjectPool
{
    public interface IManagedArrayData<out T> : IArrayData<T>, IDisposable, INotifyOfDisposal
    {
        event EventHandler<EventArgs> Released;

        Guid Identifier { get; }

        void Release();
    }
}
