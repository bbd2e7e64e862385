/*
 * Adapts an API statistics request to the client IRequest shape, copying its DataRequestId as
 * RequestId.
 */
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Client.Platform.Parameters;
using System;
using System.Linq;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal sealed class StatisticsRequest : IStatisticsRequestInternal
	{
		#region Constructors

		public StatisticsRequest(IDataStatisticsRequest request, IDisplayParameterContainer parameterContainer)
		{
			RequestInternal = request;
			RequestId = request.DataRequestId;

			ParameterContainer = parameterContainer;

			// Parameter is the container's first parameter, or null when the container has none;
			// later parameters are reachable only through ParameterContainer.
			Parameter = parameterContainer.Parameters.FirstOrDefault();
		}

		#endregion Constructors

		#region Properties

		public IDisplayParameter Parameter { get; }
		public IDisplayParameterContainer ParameterContainer { get; }
		public Guid RequestId { get; }
		public IDataStatisticsRequest RequestInternal { get; }
		
		#endregion Properties
	}
}
