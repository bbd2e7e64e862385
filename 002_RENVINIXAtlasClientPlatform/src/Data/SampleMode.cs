/*
 * Sample modes a data request can ask for; each member's Description attribute gives a display
 * label, e.g. MinimumToMaximum shows "Minimum To Maximum".
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	public enum SampleMode
	{
		[Description("First Value")]
		FirstValue,

		[Description("Minimum")]
		Minimum,

		[Description("Maximum")]
		Maximum,

		[Description("Mean")]
		Mean,

		[Description("Minimum To Maximum")]
		MinimumToMaximum,

		[Description("Maximum To Minimum")]
		MaximumToMinimum
	}
}
