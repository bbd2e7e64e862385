/*
 * Answers a composite sample request by copying it into a new composite sample data request and
 * reading samples for every session at once from the request's parameter data access. Process
 * returns false when no parameter instance is set, leaving the request to the next pipeline.
 * Otherwise it fills the caller's dictionary, keyed by composite session key, and returns true
 * even when nothing was read. The read runs under a lock on the data access object, because GoTo
 * moves a position that the following Get call depends on.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api;
using SELNEVO.Core;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline;

using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request.Pipelines
{
    sealed class GetCompositeSampleDataPipeline : ICompositeSampleRequestPipeline
    {
        /// <summary>
        /// Returns true if pipeline handled the request, false if it should continue.
        /// </summary>
        /// <param name="request">the request to process.</param>
        /// <param name="results">Additional information for pipeline. Return the results in here</param>
        /// <returns>true if pipeline handled the request, false if it should continue</returns>
        public bool Process(ISampleRequest request, ref Dictionary<CompositeSessionKey, ISampleDataResult> results)
        {
            // Check to see if the ParameterController has been initialized
            if (request.ParameterInstance == null)
            {
                // Nothing is added to results on this path.
                return false;
            }

            // The cast requires the incoming request to also implement
            // ICompositeSampleDataRequest, or it throws InvalidCastException. The completion
            // callback is the shared empty delegate and the final argument is null.
            var compositeRequest = new CompositeSampleDataRequest(request.DataRequestId, 
                                     request.CompositeSessionContainerKey,
                                     request.IsLive, DoNothingOnRefreshCompleted, null)
            {
                ParameterSet = request.ParameterSet,
                DataRange = request.DataRange,
                ParameterDataAccess = ((ICompositeSampleDataRequest)request).ParameterDataAccess,
                AxisMappingInstance = request.AxisMappingInstance,
                SampleDirection = request.SampleDirection,
                SampleCount = request.SampleCount,
                UseRelativeTimes = request.UseRelativeTimes
            };

            GetSamples(compositeRequest, ref results);

            return true;
        }


        void GetSamples(ICompositeSampleDataRequest request, ref Dictionary<CompositeSessionKey, ISampleDataResult> results)
        {
            int numberOfAvailableControllers = request.ParameterSet.AvailableParameterControllers.Count;
            CompositeSessionKey[] compositeSessionKeys = new CompositeSessionKey[numberOfAvailableControllers];
            for (int i = numberOfAvailableControllers - 1;i >= 0;i--)
            {
                compositeSessionKeys[i] = request.ParameterSet.AvailableParameterControllers[i].CompositeSessionKey;
            }
            // A missing data access returns with results unchanged; ParameterSet must already be
            // non-null, since it was read above.
            var pda = request.ParameterDataAccess;
            if (pda == null)
                return;

            Dictionary<CompositeSessionKey, ParameterValues> values;
            // Locking on pda serialises readers that share it, so another caller's GoTo cannot
            // move the position before this Get runs.
            lock (pda)
            {
                pda.GoTo(request.DataRange.Start);

                // With a sample count, that many samples are requested from the start position in
                // the chosen direction. Without one, the read runs from the start to
                // DataRange.End, and only the forward read passes UseRelativeTimes.
                if (request.SampleCount.HasValue)
                {
                    values = (request.SampleDirection == SampleDirection.Forward)
                        ? pda.GetNextSamples(request.SampleCount.Value)
                        : pda.GetPreviousSamples(request.SampleCount.Value);
                }
                else
                {
                    values = (request.SampleDirection == SampleDirection.Forward)
                        ? pda.GetNextSamples(request.DataRange.End, request.UseRelativeTimes)
                        : pda.GetPreviousSamples(request.DataRange.End);
                }
            }



            // A null read leaves results untouched. Each returned session overwrites any entry
            // already stored under its key instead of adding a duplicate.
            if (values != null)
            {
                foreach (var kvp in values)
                {
                    results[kvp.Key] = new SampleDataResult(kvp.Value, request);
                }
            }

        }

        /// <summary>
        /// Shared no-op completion action that ignores both the exception and the reason.
        /// </summary>
        private static readonly Action<Exception, object> DoNothingOnRefreshCompleted = (ex, reason) => { };


    }
}
