using System;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    /// <summary>
    ///     A specific kind of data request for obtaining sample data for one or more specific parameters, as given by the
    ///     parameter set controller.
    /// </summary>
    internal sealed class SampleDataRequest : BaseRequest, ISampleDataRequest
    {
        /// <summary>
        /// Only the id, session key and live flag are set here. ParameterDataAccess, ParameterSet,
        /// SampleCount and SampleDirection keep their defaults until they are assigned. SampleCount
        /// stays null, meaning no per-parameter limit, and isLive defaults to false for non-live
        /// requests.
        /// </summary>
        public SampleDataRequest(Guid dataRequestId, CompositeSessionKey compositeSessionKey, bool isLive = false)
            : base(dataRequestId, compositeSessionKey, isLive)
        {
        }

        /// <summary>
        ///     The parameter data source details for this request.
        /// </summary>
        public ICompositePdaAdapter ParameterDataAccess { get; set; }

        /// <summary>
        ///     The list of parameters required to satisfy this request
        /// </summary>
        public IParameterSetController ParameterSet { get; set; }

        /// <summary>
        ///     An optional limit to the number of samples retrieved for each parameter.
        /// </summary>
        public int? SampleCount { get; set; }

        /// <summary>
        ///     The direction to sample the data in respect to <see cref="ISampleDataRequest.SampleTimeUtc" />.
        /// </summary>
        public SampleDirection SampleDirection { get; set; }
    }
}
