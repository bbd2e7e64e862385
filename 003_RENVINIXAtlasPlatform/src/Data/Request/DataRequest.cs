/*
 * Represents a synchronous data request for a single composite session, with no completion
 * callback. It adds interval, sample mode, flags, parameter set and a per-session data access
 * adapter to the BaseRequest fields.
 */
using System;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class DataRequest : BaseRequest, IDataRequest
    {
        /// <summary>
        /// isLive defaults to false. The base constructor assigns the next shared RequestId before
        /// the key and Guid are stored.
        /// </summary>
        public DataRequest(Guid dataRequestId,
            CompositeSessionKey compositeSessionKey,
            bool isLive = false) : base(dataRequestId, compositeSessionKey, isLive)
        {
        }

        public DataRequestFlags Flags { get; set; }
        public double DesiredInterval { get; set; }
        public ICompositePdaAdapter ParameterDataAccess { get; set; }
        public IParameterSetController ParameterSet { get; set; }
        public SampleMode SampleMode { get; set; }
        public int PartialSampleToAdvance { get; set; }
    }
}
