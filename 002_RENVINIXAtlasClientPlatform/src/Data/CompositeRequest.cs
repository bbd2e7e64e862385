/*
 * Pairs an API-level request with the display parameter container it was built for. The request's
 * data request id is copied into RequestId at construction, so callers can match results by id
 * without reaching into the inner request.
 */
using System;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Client.Platform.Parameters;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal sealed class CompositeRequest : ICompositeRequestInternal
	{
		#region Constructors

		internal CompositeRequest(IBaseRequest request, IDisplayParameterContainer parameterContainer)
		{
			this.ParameterContainer = parameterContainer;
			this.RequestInternal = request;
			this.RequestId = request.DataRequestId;
		}
		#endregion
		#region Properties

		public IDisplayParameterContainer ParameterContainer { get; }

		#endregion
		#region ICompositeRequest Members

		public Guid RequestId { get; }

		public IBaseRequest RequestInternal { get; }

		#endregion
	}
}
