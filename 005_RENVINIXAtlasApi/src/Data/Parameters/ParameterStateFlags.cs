using System;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
	/// <summary>
	/// Additonal state infomation for a parameter data set
	/// </summary>
	[Flags]
	public enum ParameterStateFlags
	{
		/// <summary>
		/// The data set is currently active
		/// </summary>
		Active = 1,

		/// <summary>
		/// The data set is a parameter on a primary session.
		/// </summary>
		Primary = 2,

		/// <summary>
		/// The data set is visible
		/// </summary>
		Visible = 4,

		/// <summary>
		/// Parameter is being displayed per sample not times.
		/// </summary>
		SampleMode = 8,

		/// <summary>
		/// The data set is not shown on a general basis i.e. in the parameter selector
		/// </summary>
		Hidden = 16
	}
}
