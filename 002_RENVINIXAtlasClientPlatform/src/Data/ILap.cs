/*
 * Describes a lap within a session: start time, optional end time, lap time, number, naming and
 * trigger source. IsFastest is the only settable member.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	public interface ILap
	{
		#region Properties

		long? EndTime { get; }
		string Identifier { get; }
		bool IsFastest { get; set; }
		bool IsInbound { get; }
		bool IsOutbound { get; }
		bool IsSignificantLap { get; }
		long? LapTime { get; }
		string Name { get; }
		short Number { get; }
		SessionKey SessionKey { get; }
		long StartTime { get; }
		TriggerSource TriggerSource { get; }

		#endregion Properties

		#region Methods

		string GetLapName(bool isFastestLap);

		#endregion Methods
	}
}
