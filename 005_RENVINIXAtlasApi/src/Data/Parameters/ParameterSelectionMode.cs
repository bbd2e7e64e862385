namespace RENVINIX.Atlas.Api.Data.Parameters
{
	/// <summary>
	/// The mode of the parameter selection
	/// </summary>
	public enum ParameterSelectionMode
	{
		/// <summary>
		/// The parameters are being selected
		/// </summary>
		Select,
		/// <summary>
		/// The parameters are being unselected
		/// </summary>
		Unselect,
		/// <summary>
		/// The parameters are being toggled; selected parameters unselected; unselected parameters selected.
		/// </summary>
		Toggle,
		// Names other versions use.
		Deselect = 3
	}
}
