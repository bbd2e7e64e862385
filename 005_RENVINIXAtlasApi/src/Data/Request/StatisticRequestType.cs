namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// Kind of statistics request. The explicit 0 makes CurrentPointInSession the default value for
	/// an unset field.
	/// </summary>
	public enum StatisticRequestType
	{
		/// <summary>
		/// Used to perform statistics calculations over all points up until current time
		/// </summary>
		CurrentPointInSession = 0,

		/// <summary>
		/// Used to perform statistics calculations over the points of a specific lap
		/// </summary>
		SpecificLap,

		/// <summary>
		/// Used to perform EOS statistics calculations over the points of a specific lap
		/// </summary>
		EosSpecificLap,
		// Names other versions use.
		Data = 3,
		Eos = 4,
		FeedRateByLap = 5,
		OnlyGeneratedSessionStatstics = 6,
		Standard = 7
	}
}
