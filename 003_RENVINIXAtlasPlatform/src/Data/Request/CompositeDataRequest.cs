/*
 * Represents one asynchronous composite data request against a session container. Completion state
 * lives in an AsyncRequestMixin. Completed, OnCompleted and OnError all delegate to that one
 * mixin, so completing or failing the request goes through it alone.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class CompositeDataRequest : BaseRequest, ICompositeDataRequest
    {
        /// <summary>
        /// Not copied per request. The copy constructor passes the same instance on, so a request
        /// and its copies share one completion state.
        /// </summary>
        private readonly AsyncRequestMixin asyncRequestMixin;
        /// <summary>
        /// The base call issues a new RequestId but keeps the source's DataRequestId,
        /// CompositeSessionKey and IsLive. DataRange, AxisMappingInstance, UseRelativeTimes and
        /// ParameterInstance from the base are not carried over and start at their defaults.
        /// </summary>
        public CompositeDataRequest(CompositeDataRequest other) : base(other.DataRequestId, other.CompositeSessionKey, other.IsLive)
        {
            this.CompositeSessionContainerKey = other.CompositeSessionContainerKey;
            this.asyncRequestMixin = other.asyncRequestMixin;
            this.DesiredInterval = other.DesiredInterval;
            this.Flags = other.Flags;
            this.ParameterDataAccess = other.ParameterDataAccess;
            this.ParameterSet = other.ParameterSet;
            this.PartialSampleToAdvance = other.PartialSampleToAdvance;
            this.SampleMode = other.SampleMode;
        }

        /// <summary>
        /// CompositeSessionKey.NewKey() is called for every construction, so each request gets its
        /// own session key while the container key comes from the caller.
        /// </summary>
        public CompositeDataRequest(Guid dataRequestId, CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, Action<Exception, object> onCompleted, object taskId) : base(dataRequestId, CompositeSessionKey.NewKey(), isLive)
        {
            this.CompositeSessionContainerKey = compositeSessionContainerKey;
            this.asyncRequestMixin = new AsyncRequestMixin(onCompleted, taskId);
        }

        /// <summary>
        /// Reads the mixin, so a copy made with the copy constructor reports the same value as its
        /// source.
        /// </summary>
        public bool Completed
        {
            get { return this.asyncRequestMixin.Completed; }
        }

        public double DesiredInterval { get; set; }
        public DataRequestFlags Flags { get; set; }
        public ICompositeContainerPdaAdapter ParameterDataAccess { get; set; }
        public IParameterSetController ParameterSet { get; set; }
        public int PartialSampleToAdvance { get; set; }
        public SampleMode SampleMode { get; set; }
       
        public void OnCompleted()
        {
            asyncRequestMixin.OnCompleted();
        }

        public void OnError(Exception ex)
        {
            asyncRequestMixin.OnError(ex);
        }
    }
}
