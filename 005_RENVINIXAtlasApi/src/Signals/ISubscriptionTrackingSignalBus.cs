/*
 * Disposable signal bus that can also print its current subscriptions.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using System;

namespace RENVINIX.Atlas.Api.Signals
{
    public interface ISubscriptionTrackingSignalBus : ISignalBus, IDisposable
    {
        void PrintSubscriptions();
    }
}
