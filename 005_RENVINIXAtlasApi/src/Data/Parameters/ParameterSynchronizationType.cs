namespace RENVINIX.Atlas.Api.Data.Parameters
{
	/// <summary>
	/// How the parameter synchronization occurs.
	/// </summary>
	public enum ParameterSynchronizationType
	{
		/// <summary>
		/// Parameare not to be synchronized.
		/// </summary>
		None,

		/// <summary>
		/// Partial Synchronization only sucks data until the current time, instead of the whole synchronization range.
		/// </summary>
		Partial,

		/// <summary>
		/// Full Synchronization sucks data for the entire synchronization range.
		/// </summary>
		Full,
		// Names other versions use.
		Synchronized = 3
	}
}
