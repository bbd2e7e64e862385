namespace RENVINIX.Atlas.Api.Data.Sessions
{
	/// <summary>
	/// One parameter value on a dashboard, with its raw text, its previous raw text and its
	/// converted display text.
	/// </summary>
	public interface IDashboardParameterData
	{
		string ConvertedValue { get; set; }
		
		/// <summary>
		/// Flag whether the Parameter is a Value added for the Remote Link. This means that it is not an actual parameter itself
		/// but a RemoteLink property i.e. Value, Timestamp etc
		/// </summary>
		bool IsLinkParameter { get; set; }
		string Name { get; }
		string PreviousRawData { get; set; }
		string RawData { get; set; }
		long Timestamp { get; set; }
		/// <summary>
		/// Staleness is judged against the end time of the session passed in, not against
		/// wall-clock time.
		/// </summary>
		bool IsStale(long sessionEndTime);
	}
}
