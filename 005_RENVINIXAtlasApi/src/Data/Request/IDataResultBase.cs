using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Request
{

	/// <summary>
	/// The base result of a data request
	/// </summary>
	public interface IDataResultBase
	{
		/// <summary>
		/// Gets or sets an <see cref="ParameterValues"/> result
		/// </summary>
		ParameterValues Result
		{
			// Read and write this only while the result is locked with Lock/Unlock.
			get;
			set;
		}

		/// <summary>
		/// Locks the result.
		/// </summary>
		void Lock();

		/// <summary>
		/// Unlocks the result.
		/// </summary>
		void Unlock();
	}
}
