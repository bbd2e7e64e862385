using System;

namespace RENVINIX.Atlas.Api.Data.Request
{
	/// <summary>
	/// Flags for the data request
	/// </summary>
	[Flags]
	public enum DataRequestFlags
	{
		/// <summary>
		/// No Flags are set
		/// </summary>
		None = 0,

		/// <summary>
		/// Denotes interpolation between samples at the point.
		/// </summary>
		InterpolateBetweenSamples = 2,

		/// <summary>
		/// Denotes the last sample before the point.
		/// </summary>
		LastKnownSample = 4,

		/// <summary>
		/// Denotes a partial request
		/// </summary>
		PartialRequest = 8,

		/// <summary>
		/// Denotes union from left to right.
		/// </summary>
		LeftToRight = 16,
		// Names other versions use.
		AllowFallOnLapForSingleTimeQuery = 1 << 5,
		GetAllDataBeforeStartTimeStamp = 1 << 6,
		IncludeFirstSegment = 1 << 7,
		LoadUnmannedSegments = 1 << 8,
		SparseDataRequest = 1 << 9
	}
}
