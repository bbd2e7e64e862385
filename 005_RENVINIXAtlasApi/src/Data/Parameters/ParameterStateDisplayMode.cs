using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
	/// <summary>
	/// The mode of which the param can be displayed
	/// </summary>
	public enum ParameterStateDisplayMode
	{
		/// <summary>
		/// The name of the parameter.
		/// </summary>
		[Description("Name")]
		Name = 0,

		/// <summary>
		/// The name of the description.
		/// </summary>
		[Description("Description")]
		Description,

		/// <summary>
		/// The name and description of the parameter.
		/// </summary>
		[Description("Name and Description")]
		NameAndDescription,

		/// <summary>
		/// Nothing is displayed.
		/// </summary>
		[Description("None")]
		None
	}
}
