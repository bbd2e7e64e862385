/*
 * Wraps the parameter values produced for a request and forwards Lock and Unlock to them.
 */
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class DataResult : IDataResult
    {
        public DataResult(ParameterValues result, IRequest request)
        {
            Result = result;
            Request = request;
        }

        public IRequest Request { get; set; }

        public ParameterValues Result { get; set; }

        /// <summary>
        /// Does nothing when Result is null, so locking an empty result is allowed.
        /// </summary>
        public void Lock() => Result?.Lock();

        public void Unlock() => Result?.Unlock();
    }
}
