/*
 * Holds the fields shared by the request types derived from it and gives each instance a sequence
 * number. Both constructors call AssignNextRequestId first. One constructor targets a single
 * composite session and sets IsLive. The other targets a session container and leaves
 * CompositeSessionKey and IsLive at their defaults until the properties are set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal abstract class BaseRequest : IBaseRequest
    {
        /// <summary>
        /// One counter is shared by every subclass, so ids rise across all derived request types
        /// together; the first id handed out is 1.
        /// </summary>
        private static long requestIdCounter;

        protected BaseRequest(
            Guid dataRequestId, 
            CompositeSessionKey compositeSessionKey, 
            bool isLive)
        {
            AssignNextRequestId();

            this.CompositeSessionKey = compositeSessionKey;
            this.IsLive = isLive;
            this.DataRequestId = dataRequestId;
        }

        /// <summary>
        /// CompositeSessionKey stays null and IsLive stays false here unless set later through the
        /// public setters.
        /// </summary>
        protected BaseRequest(Guid dataRequestId, CompositeSessionContainerKey compositeSessionContainerKey)
        {
            AssignNextRequestId();

            this.CompositeSessionContainerKey = compositeSessionContainerKey;
            this.DataRequestId = dataRequestId;
        }

        public IXAxisMappingInstance AxisMappingInstance { get; set; }
        public CompositeSessionContainerKey CompositeSessionContainerKey { get; set; }
        public CompositeSessionKey CompositeSessionKey { get; set; }
        public IDataRange DataRange { get; set; }
        public bool UseRelativeTimes { get; set; }
        public Guid DataRequestId { get; private set; }
        public bool IsLive { get; set; }
        public IParameterController ParameterInstance { get; set; }
        public long RequestId { get; private set; }

        public void AssignNextRequestId()
        {
            // Interlocked.Increment makes the read, add and write one atomic step, so requests
            // built on different threads never receive the same id. Calling this again replaces
            // the id with a fresh one.
            this.RequestId = Interlocked.Increment(ref BaseRequest.requestIdCounter);
        }

        /// <summary>
        /// Changes only the Guid; RequestId keeps its value.
        /// </summary>
        public void UpdateDataRequestId(Guid dataRequestId)
        {
            this.DataRequestId = dataRequestId;
        }
    }
}
