/*
 * Lists composite session modes with distinct values from zero to nine.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
	public enum CompositeSessionMode
	{
		Overlay = 0,
		/// <summary>
		/// Takes the value one implicitly.
		/// </summary>
		Append,
		// Names other versions use.
		AppendedLaps = 2,
		LinkedLaps = 3,
		Primary = 4,
		Single = 5,
		LinkedSessions = 6,
		MultiLap = 7,
		MultiSession = 8,
		ConcatenatedSectors = 9
	}
}
