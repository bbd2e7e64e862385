/*
 * Pairs a sample request with the parameter values it returned, and passes lock and unlock calls
 * on to those values.
 */
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    /// <summary>
    ///     Encapsulates the results of a data request.
    /// </summary>
    internal class SampleDataResult : ISampleDataResult
    {
        public SampleDataResult(ParameterValues result, ISampleRequest request)
        {
            Result = result;
            Request = request;
        }

        public ISampleRequest Request { get; set; }

        public ParameterValues Result { get; set; }

        public void Lock()
        {
            // If Result is null this does nothing. Unlock below works the same way on whatever
            // Result holds when it is called.
            Result?.Lock();
        }

        public void Unlock()
        {
            Result?.Unlock();
        }
    }
}
