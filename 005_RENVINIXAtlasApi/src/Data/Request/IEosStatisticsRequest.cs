using RENVINIX.Atlas.Api.Data.Parameters;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// Asks for end-of-session (EOS) values on the lap selected by ReferenceStatistic.
	/// EosParametersForLap lists the parameters to read, and each one yields an
	/// IEosStatisticsResult.
	/// </summary>
	public interface IEosStatisticsRequest
	{
		/// <summary>
		/// Statistic on which EOS statistics are to be computed
		/// </summary>
		IDataStatisticsRequest ReferenceStatistic { get; }

		/// <summary>
		/// Is the request live?
		/// </summary>
		bool IsLive { get; }

		/// <summary>
		/// Parameters access the EOS value for the computed lap
		/// </summary>
		IReadOnlyList<IParameterController> EosParametersForLap { get; }
	}
}
