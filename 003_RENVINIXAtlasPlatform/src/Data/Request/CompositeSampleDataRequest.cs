/*
 * Represents one asynchronous composite sample request against a session container. It mirrors
 * CompositeDataRequest but carries a sample count and direction instead of interval and
 * sample-mode settings. Completion state and error reporting go through its own AsyncRequestMixin.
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
    internal sealed class CompositeSampleDataRequest : BaseRequest, ICompositeSampleDataRequest
    {
        private readonly AsyncRequestMixin asyncRequestMixin;
        /// <summary>
        /// Each construction calls CompositeSessionKey.NewKey(), so the session key is fresh, and
        /// creates its own mixin from the callback and task id.
        /// </summary>
        public CompositeSampleDataRequest(Guid dataRequestId, CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, Action<Exception, object> onCompleted, object taskId) : base(dataRequestId, CompositeSessionKey.NewKey(), isLive)
        {
            this.CompositeSessionContainerKey = compositeSessionContainerKey;
            this.asyncRequestMixin = new AsyncRequestMixin(onCompleted, taskId);
        }

        public bool Completed
        {
            get { return this.asyncRequestMixin.Completed; }
        }

        public DataRequestFlags Flags { get; set; }
        public ICompositeContainerPdaAdapter ParameterDataAccess { get; set; }
        public IParameterSetController ParameterSet { get; set; }
        /// <summary>
        /// Nullable, so leaving it unset is distinct from asking for zero samples.
        /// </summary>
        public int? SampleCount { get; set; }
        public SampleDirection SampleDirection { get; set; }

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
