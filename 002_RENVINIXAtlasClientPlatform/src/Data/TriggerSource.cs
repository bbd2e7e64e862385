/*
 * Lap trigger sources, stored as short, from PitStraight (0) to Unknown (5).
 */
namespace RENVINIX.Atlas.Client.Platform.Data
{
	public enum TriggerSource : short
	{
		PitStraight = 0,
		PitLane,
		Default,
		Start,
		End,
		Unknown
	}
}
