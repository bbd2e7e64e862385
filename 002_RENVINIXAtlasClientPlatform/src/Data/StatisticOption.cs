/*
 * Flags for which statistics to compute; All is -1 with every bit set, and None is bit 1, not
 * zero.
 */
using System;

namespace RENVINIX.Atlas.Client.Platform.Data
{
	[Flags]
	public enum StatisticOption
	{
		All = -1,
		None = 1,
		Min = 2,
		Max = 4,
		Mean = 8,
		Start = 16,
		End = 32,
		Change = 64,
		Range = 128,
		AbsoluteMean = 256,
		GeometricMean = 512,
		StandardDeviation = 1024,
		Slope = 2048,
		SlopeIntercept = 4096,
		SlopeRSquared = 8192,
		Delta = 16384
	}
}
