/*
 * Holds an asynchronous composite data request that carries one parameter data access adapter per
 * composite session, keyed by CompositeSessionKey. It adds only this dictionary; everything else
 * comes from CompositeDataRequest.
 */
using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class AutoFitCompositeDataRequest : CompositeDataRequest, IAutoFitCompositeDataRequest
    {
        /// <summary>
        /// Copies through the base copy constructor, then reuses the same dictionary instance, so
        /// adding or removing entries on one request shows in the other.
        /// </summary>
        public AutoFitCompositeDataRequest(AutoFitCompositeDataRequest request) : base(request)
        {
            this.CompositeSessionParameterDataAccess = request.CompositeSessionParameterDataAccess;
        }

        public AutoFitCompositeDataRequest(
            Guid dataRequestId, 
            CompositeSessionContainerKey compositeSessionContainerKey, 
            IDictionary<CompositeSessionKey, ICompositePdaAdapter> compositeParameterDataAccess,
            bool isLive, 
            Action<Exception, object> onCompleted, 
            object taskId) : base(dataRequestId, compositeSessionContainerKey, isLive, onCompleted, taskId)
        {
            this.CompositeSessionParameterDataAccess = compositeParameterDataAccess;
        }

        public IDictionary<CompositeSessionKey, ICompositePdaAdapter> CompositeSessionParameterDataAccess { get; }
    }
}
