using System;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Parameters;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// Describes one statistics calculation for a parameter over a range or a lap. Which of
	/// DataRange and Lap apply depends on StatisticRequestType.
	/// </summary>
	public interface IDataStatisticsRequest
	{
		/// <summary>
		/// CompositeSessionContainerKey
		/// </summary>
		CompositeSessionContainerKey CompositeSessionContainerKey { get; }

		/// <summary>
		/// Range to get statistics for
		/// </summary>
		IDataRange DataRange { get; }

		/// <summary>
		/// Identifier of the data request this statistic belongs to.
		/// </summary>
		Guid DataRequestId { get; }

		/// <summary>
		/// For a specific lap contains the lap object in question
		/// </summary>
		ILap Lap { get; }

		/// <summary>
		/// Parameter to get statistics for
		/// </summary>
		IParameterSetController Parameter { get; }

		/// <summary>
		/// Numeric request identifier. Like IBaseRequest.RequestId, it tells one request apart from
		/// an earlier one for the same data.
		/// </summary>
		long RequestId { get; }

		/// <summary>
		/// General statistic level
		/// </summary>
		StatisticLevel StatisticLevel { get; }

		/// <summary>
		/// Specific statistic level
		/// </summary>
		StatisticOption StatisticOption { get; }

		/// <summary>
		/// Request kind
		/// </summary>
		StatisticRequestType StatisticRequestType { get; }

		/// <summary>
		/// Treat averages as weighted or unweighted
		/// </summary>
		bool WeightedStatistics { get; }

		/// <summary>
		/// Optional XAxisMappingInstance associated with the request. If it is not set then a data instance will need to be set before the request is made.
		/// </summary>
		IXAxisMappingInstance XAxisMappingInstance { get; }
	}
}
