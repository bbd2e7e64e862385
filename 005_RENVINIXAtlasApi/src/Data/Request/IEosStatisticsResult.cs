using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// One end-of-session (EOS) value for a single parameter on a single lap.
	/// </summary>
	public interface IEosStatisticsResult
	{
		/// <summary>
		/// Parameter for which the EOS parameter was retrieved
		/// </summary>
		IParameterController ParameterController { get; }

		/// <summary>
		/// Lap instance the result is for
		/// </summary>
		ILap Lap { get; }

		/// <summary>
		/// EOS value
		/// </summary>
		double EosValue { get; }
	}
}
