/*
 * Lists y scale modes; each Description attribute gives the member's own name as its text.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
	public enum ParameterYScaleMode
	{
		[Description("Off")]
		Off = 0,

		[Description("Left")]
		Left,

		[Description("Right")]
		Right,

		[Description("Auto")]
		Auto
	}
}
