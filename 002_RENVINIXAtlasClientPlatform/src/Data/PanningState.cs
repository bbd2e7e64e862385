/*
 * Possible panning states, numbered from Disabled (0) to AutoPan (4).
 */
namespace RENVINIX.Atlas.Client.Platform.Data
{
	public enum PanningState
	{
		Disabled,
		Paused,
		Seeking,
		Panning,
		AutoPan
	}
}
