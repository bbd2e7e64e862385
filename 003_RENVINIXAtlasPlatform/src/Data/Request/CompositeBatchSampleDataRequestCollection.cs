/*
 * Groups one primary composite sample request with any number of secondary composite data
 * requests. The primary request is fixed at construction, and secondaries are appended one at a
 * time.
 */
using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class CompositeBatchSampleDataRequestCollection : ICompositeBatchSampleDataRequestCollection
    {
        public CompositeBatchSampleDataRequestCollection(ICompositeSampleDataRequest primaryRequest)
        {
            this.PrimaryRequest = primaryRequest;
            // Starts empty, so a collection with no secondaries returns a zero-length list rather
            // than null.
            this.SecondaryRequests = new List<ICompositeDataRequest>();
        }

        public ICompositeSampleDataRequest PrimaryRequest { get; private set; }
        public IReadOnlyList<ICompositeDataRequest> SecondaryRequests { get; private set; }

        /// <summary>
        /// Rejects null with ArgumentNullException before changing anything. The same request may
        /// be added more than once.
        /// </summary>
        public void AddSecondaryRequest(ICompositeDataRequest secondaryRequest)
        {
            if (secondaryRequest == null)
            {
                throw new ArgumentNullException(nameof(secondaryRequest), "Cannot add a null secondary request to the collection");
            }

            // Builds a new list holding the old items plus the new one, then swaps it in. A list
            // read before this call does not see the addition, and each add costs time in
            // proportion to the current count.
            SecondaryRequests = new List<ICompositeDataRequest>(SecondaryRequests)
                                                                                {
                                                                                    secondaryRequest
                                                                                };
        }
    }
}
