/*
 * Statistics result exposing only its originating request; the raw values stay on
 * StatisticsResult.
 */
namespace RENVINIX.Atlas.Client.Platform.Data
{
	public interface IStatisticsResult
	{
		IRequest Request { get; }
	}
}
