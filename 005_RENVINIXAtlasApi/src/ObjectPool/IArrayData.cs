/*
 * Disposable wrapper over an array with its own settable Size, so Size need not equal Data.Length.
 */
using System;

namespace RENVINIX.Atlas.Api.ObjectPool
{
    public interface IArrayData<out T> : IDisposable
    {
        T[] Data { get; }
        int Size { get; set; }
    }
}
