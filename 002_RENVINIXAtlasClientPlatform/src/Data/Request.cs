/*
 * Single-parameter counterpart of CompositeRequest. It pairs an API request with the display
 * parameter it was built for and copies the request's data request id into RequestId at
 * construction.
 */
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Client.Platform.Parameters;
using System;

namespace RENVINIX.Atlas.Client.Platform.Data
{
    internal sealed class Request : IRequestInternal
    {
        #region Constructors

        internal Request(IBaseRequest request, IDisplayParameter parameter)
        {
            this.RequestInternal = request;
            this.Parameter = parameter;
            this.RequestId = request.DataRequestId;
        }
        #endregion

        #region IRequest Members
        public IDisplayParameter Parameter { get;}

        public Guid RequestId { get; }

        public IBaseRequest RequestInternal { get;}

        #endregion
    }
}
