/*
 * Groups the parameters, the batch sample request and its results into one object. Lock and Unlock
 * are forwarded to each result in list order.
 */
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class BatchSampleDataResult : IBatchSampleDataResult
    {
        public BatchSampleDataResult(
                IList<IParameterController> parameters,
                IBatchSampleDataRequest request,
                IList<IDataResultBase> results)
        {
            this.Parameters = parameters;
            this.Request = request;
            Results = results;
        }

        public IList<IParameterController> Parameters { get; private set; }
        public IBatchSampleDataRequest Request { get; private set; }
        public IList<IDataResultBase> Results { get; private set; }

        /// <summary>
        /// Null entries are skipped by the null-conditional call. Results itself must be non-null,
        /// or the foreach throws before any result is locked.
        /// </summary>
        public void Lock()
        {
            foreach (IDataResultBase result in Results)
            {
                result?.Lock();
            }
        }

        /// <summary>
        /// Walks the same list in the same order as Lock, so a Lock followed by an Unlock leaves
        /// each result as it was.
        /// </summary>
        public void Unlock()
        {
            foreach (IDataResultBase result in Results)
            {
                result?.Unlock();
            }
        }
    }
}
