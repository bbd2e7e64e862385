/*
 * Turns a data request into one data result by copying it into a concrete request, building the
 * timestamps to sample at and reading values at those timestamps from the request's parameter data
 * access. Process rejects a sample interval of zero or less, then calls MakeDataRequest, which
 * picks a timestamp or plain request type, runs GetNextData and adds the result to the caller's
 * list. GetNextData takes timestamps from the request's own mapped timestamps, else from its axis
 * mapping, else from the default x-axis mapping, and reads values under a lock on the data access.
 * SlaveMappedTimestampInfo only holds a timestamp buffer, an offset into it and a sample count.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline;
using SELNEVO.Core;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Data.Request.Pipelines
{
    sealed class GetDataPipeline : IRequestPipeline
    {
        readonly IDefaultXAxisMappingProvider defaultXAxisMappingProvider;
        readonly ILogger logger;

        public GetDataPipeline(IDefaultXAxisMappingProvider defaultXAxisMappingProvider, ILogger logger)
        {
            this.defaultXAxisMappingProvider = defaultXAxisMappingProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true if pipeline handled the request, false if it should continue.
        /// </summary>
        /// <param name="request">the request to process.</param>
        /// <param name="results">Additional information for pipeline. Return the results in here</param>
        /// <returns>true if pipeline handled the request, false if it should continue</returns>
        public bool Process(IRequest request, IParameterController parameterController, ref IList<IDataResult> results)
        {
            // if sample interval is 0 we cannot continue anyway
            if (request.DataRange.SampleInterval <= 0)
                return false;

            // If MakeDataRequest reports no result, Process returns false so a later pipeline may
            // try, and the results list is left as it was.
            if (request.AxisMappingInstance == null || request.AxisMappingInstance.MappingName == "Time")
            {
                if (!MakeDataRequest(request, request.DataRange, parameterController, results))
                    return false;
            }
            else if (!MakeDataRequest(request, request.DataRange, parameterController, results))
                return false;

            return true;
        }

        /// <summary>
        /// The range's sample count sizes the timestamp buffer, so every timestamp source below
        /// fills exactly that many slots.
        /// </summary>
        private IDataResult GetNextData(IDataRequest request)
        {
            int length = request.DataRange.SampleCount;
            
            // Flags are tested as bits, so LoadUnmannedSegments and IncludeFirstSegment can be set
            // independently of each other.
            var loadUnmannedSegments = request.Flags.HasBitFlag(DataRequestFlags.LoadUnmannedSegments);
            var mode = request.SampleMode;
            var request2 = request as ITimestampDataRequest;
            var timestamps = new TimestampValuesBase();
            timestamps.AllocTimestampAndValues(length);
            // Order of precedence: explicit mapped timestamps on a timestamp request win over the
            // request's axis mapping, which wins over the provider's default mapping.
            if (request2 != null)
            {
                PopulateTimestampsForRequest(request2, timestamps, length);
            }
            // Handle mapping if it exists
            else if (request.AxisMappingInstance != null)
            {
                request.AxisMappingInstance.GetMappedTimestampsInRange(request.DataRange.Start, request.DataRange.End, request.DataRange.SampleCount, request.DesiredInterval,
                    request.Flags.HasBitFlag(DataRequestFlags.IncludeFirstSegment)
                        , timestamps);
            }
            else
            {
                // Use default time mapping
                defaultXAxisMappingProvider.DefaultXAxisMappingInstance.GetMappedTimestampsInRange(request.DataRange.Start, request.DataRange.End, request.DataRange.SampleCount, request.DesiredInterval,
                    request.Flags.HasBitFlag(DataRequestFlags.IncludeFirstSegment)
                        ,timestamps);
            }
            

            ParameterValues pValues = null;

            // GoTo and SetSampleIncrement change the position and step of the shared data access,
            // so they and the read run under one lock. Relative modes call the overload without a
            // sample mode; all other modes pass the mode through.
            lock (request.ParameterDataAccess)
            {
                request.ParameterDataAccess.GoTo(request.DataRange.Start);
                request.ParameterDataAccess.SetSampleIncrement(request.DataRange.SampleInterval);

                // Special case for relative
                if (mode == SampleMode.RelativeSlow || mode == SampleMode.RelativeFast)
                    pValues = request.ParameterDataAccess.GetNextData(timestamps.Timestamp, loadUnmannedSegments);
                else
                    pValues = request.ParameterDataAccess.GetNextData(timestamps.Timestamp, mode, loadUnmannedSegments);
            }

            return new DataResult(pValues, request);
        }

        /// <summary>
        /// Copies SampleCount timestamps from the request's mapped timestamps into the buffer,
        /// starting at the first mapped timestamp not before DataRange.Start. The binary search
        /// needs the mapped timestamps sorted ascending.
        /// </summary>
        private void PopulateTimestampsForRequest(ITimestampDataRequest request, TimestampValuesBase timestamps, int length)
        {
            // in the case of a relative, then we need to make a copy of the timestamps. 
            var mappedTimestamps1 = request.MappedTimestamps;
            var offset = 0;
            // A start of zero or less copies from index 0. An exact match gives its own index; for
            // example, with mapped timestamps 100, 200, 300 and a start of 200, the offset is 1.
            if (request.DataRange.Start > 0)
            {
                // The search covers all the mapped timestamps; a miss returns the complement
                // of the insertion point. For example, -3 becomes index 2.
                offset = Array.BinarySearch(mappedTimestamps1.Timestamp, 0, mappedTimestamps1.Timestamp.Length, request.DataRange.Start);
                if (offset < 0)
                    offset = ~offset;
            }

            // Array.Copy throws ArgumentException if fewer than SampleCount timestamps remain
            // after the offset.
            Array.Copy(mappedTimestamps1.Timestamp
                , offset
                , timestamps.Timestamp
                , 0
                , request.DataRange.SampleCount);
        }

        /// <summary>
        /// Builds a fresh request carrying the given range. A timestamp request keeps its own
        /// parameter instance, parameter set and mapped timestamps. Any other request gets the
        /// passed controller as its parameter instance and must also be an IDataRequest, or the
        /// cast throws InvalidCastException.
        /// </summary>
        private bool MakeDataRequest(IRequest request, IDataRange range, IParameterController parameterController, ICollection<IDataResult> results)
        {
            IDataRequest request2;
            if (request is ITimestampDataRequest trequest)
            {
                request2 = new TimestampDataRequest(trequest.DataRequestId
                    , trequest.CompositeSessionKey
                    , trequest.IsLive)
                {
                    DataRange = range,
                    Flags = trequest.Flags,
                    SampleMode = trequest.SampleMode,
                    ParameterSet = trequest.ParameterSet,
                    ParameterDataAccess = trequest.ParameterDataAccess,
                    ParameterInstance = trequest.ParameterInstance,
                    AxisMappingInstance = trequest.AxisMappingInstance,
                    DesiredInterval = trequest.DesiredInterval,
                    MappedTimestamps = trequest.MappedTimestamps
                };
            }
            else
            {
                request2 = new DataRequest(request.DataRequestId
                    , request.CompositeSessionKey
                    , request.IsLive)
                {
                    DataRange = range,
                    Flags = request.Flags,
                    SampleMode = request.SampleMode,
                    ParameterDataAccess = ((IDataRequest)request).ParameterDataAccess,
                    ParameterInstance = parameterController,
                    DesiredInterval = request.DesiredInterval,
                    AxisMappingInstance = request.AxisMappingInstance,
                };
            }
            // A null result leaves results untouched and reports false to Process.
            var result = GetNextData(request2);
            if (result == null)
                return false;

            results.Add(result);
            return true;
        }
    }

    /// <summary>
    /// This is used to point in to a slave mapping for post processing of a slave master mapping
    /// </summary>
    class SlaveMappedTimestampInfo
    {
        /// <summary>
        /// Keeps the buffer reference and both counts exactly as passed; all three stay settable
        /// afterwards.
        /// </summary>
        public SlaveMappedTimestampInfo(TimestampValuesBase timestampValuesBase, int offset, int samplesToQuery)
        {
            TimestampValuesBase = timestampValuesBase;
            Offset = offset;
            SamplesToQuery = samplesToQuery;
        }

        public int Offset { get; set; }
        public int SamplesToQuery { get; set; } 
        public TimestampValuesBase TimestampValuesBase { get; set; }
    }
}
