/*
 * Holds one primary composite sample request and a read-only list of secondary requests, which
 * callers extend through AddSecondaryRequest because the list itself is read-only.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeBatchSampleDataRequestCollection
    {
        ICompositeSampleDataRequest PrimaryRequest { get; }
        IReadOnlyList<ICompositeDataRequest> SecondaryRequests { get; }
        void AddSecondaryRequest(ICompositeDataRequest secondaryRequest);
    }
}
