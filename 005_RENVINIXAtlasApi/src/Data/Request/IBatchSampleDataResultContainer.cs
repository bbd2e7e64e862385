using RENVINIX.Atlas.Api.Core.System;

namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// Shared slot through which a background batch request hands its result to the display.
	/// SetDataResult replaces the stored result. GetDataResultLocked returns that result already
	/// locked, so the caller must call Unlock when it is done.
	/// </summary>
	public interface IBatchSampleDataResultContainer
	{
		/// <summary>
		/// Locks and returns the IBatchDataResult
		/// </summary>
		/// <returns>A ILocked instance</returns>
		IBatchSampleDataResult GetDataResultLocked();

		/// <summary>
		/// Puts the data result into the provider
		/// </summary>
		/// <param name="result">The result to place in the cache</param>
		void SetDataResult(IBatchSampleDataResult result);
	}
}
