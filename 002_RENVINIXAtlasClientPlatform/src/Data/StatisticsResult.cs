/*
 * Pairs the raw API statistics result with the client request; Result is visible only on this
 * class, not through IStatisticsResult.
 */
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	internal sealed class StatisticsResult : IStatisticsResult
	{
		#region Constructors

		internal StatisticsResult(IDataStatisticsResult result, IRequest request)
		{
			Request = request;
			Result = result;
		}

		#endregion Constructors

		#region Properties

		public IRequest Request { get; }
		public IDataStatisticsResult Result { get; }

		#endregion Properties
	}
}
