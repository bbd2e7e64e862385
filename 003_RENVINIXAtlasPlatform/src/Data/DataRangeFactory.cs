/*
 * Creates DataRange objects from a start and an end, passing both through unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Platform.Data
{
	[ExcludeFromCodeCoverage]
	internal sealed class DataRangeFactory : IDataRangeFactory
	{
		public IDataRange Create(long start, long end)
		{
			return new DataRange(start, end);
		}
	}
}
