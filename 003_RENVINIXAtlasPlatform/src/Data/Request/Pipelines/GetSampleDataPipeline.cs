/*
 * Answers a sample request for one parameter by copying it into a sample data request bound to the
 * given controller and reading samples from its data access into the caller's result. Process
 * always returns true, so no later pipeline runs, even when nothing was read and the result was
 * left unchanged. The sample count comes from the request or, failing that, from the data access's
 * estimate for the range. The read runs under a lock on the data access.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline;
using SELNEVO.Core;
using System;
using System.Linq;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;

namespace RENVINIX.Atlas.Platform.Data.Request.Pipelines
{
    sealed class GetSampleDataPipeline : ISampleRequestPipeline
    {
        /// <summary>
        /// Returns true if pipeline handled the request, false if it should continue.
        /// </summary>
        /// <param name="request">the request to process.</param>
        /// <param name="result">Additional information for pipeline</param>
        /// <returns>true if pipeline handled the request, false if it should continue</returns>
        public bool Process(ISampleRequest request, IParameterController parameterController, ref ISampleDataResult result)
        {
            // The cast requires the request to be an ISampleDataRequest; any other type throws
            // InvalidCastException.
            var request1 = new SampleDataRequest(request.DataRequestId
                    , request.CompositeSessionKey
                    , request.IsLive)
            {
                DataRange = request.DataRange,
                ParameterDataAccess = ((ISampleDataRequest)request).ParameterDataAccess,
                ParameterInstance = parameterController,
                AxisMappingInstance = request.AxisMappingInstance,
                SampleDirection = request.SampleDirection,
                SampleCount = request.SampleCount
            };
            GetSamples(request1, ref result);

            return true;
        }

        static void GetSamples(ISampleDataRequest request, ref ISampleDataResult result)
        {
            // The data access must be an ICompositePdaAdapter. The direct cast throws for any
            // other non-null type, while null passes through and is handled below.
            var controller = (ICompositePdaAdapter)request.ParameterDataAccess;

            if (controller == null)
            {
                return;
            }

            //first we need to know now many samples to read
            int samplesToRead;
            if (request.SampleCount.HasValue)
            {
                samplesToRead = request.SampleCount.Value;
            }
            else
            {
                // Without an explicit count, the estimate for Start to End decides. An empty
                // estimate, or a null first value in its enumeration order, means there is nothing
                // to read. Otherwise that first value is cast to int.
                var estimate2 = controller.GetSamplesCountEstimate(request.DataRange.Start, request.DataRange.End);
                if (estimate2.Count <= 0)
                    return;
                var value = estimate2.Values.FirstOrDefault();
                if (!value.HasValue)
                    return;
                samplesToRead = (int)value.Value;
            }

            // Zero samples returns before taking the lock, leaving result untouched.
            if (samplesToRead == 0)
                return;

            ParameterValues values;
            // GoTo and the read share one lock on the data access, so another reader cannot move
            // its position in between.
            lock (controller)
            {
                controller.GoTo(request.DataRange.Start);
                // With an explicit count, the read asks for samplesToRead samples. Otherwise the
                // estimate only confirmed there is something to read, and the read runs up to
                // DataRange.End.
                if (request.SampleCount.HasValue)
                 {
                   values = ( request.SampleDirection == SampleDirection.Forward)
                         ? controller.GetNextSamples(samplesToRead)
                        : controller.GetPreviousSamples(samplesToRead);
                }
                else
                {
                    values = (request.SampleDirection == SampleDirection.Forward)
                        ? controller.GetNextSamples(request.DataRange.End)
                        : controller.GetPreviousSamples(request.DataRange.End);
                }
            }
            // A null read leaves result as the caller passed it; otherwise both its values and its
            // request are replaced.
            if (values == null)
                return;

            result.Result = values;
            result.Request = request;

        }

    }
}
