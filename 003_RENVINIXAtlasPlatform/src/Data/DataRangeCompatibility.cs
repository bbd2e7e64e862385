/*
 * Decides whether an existing data result can answer a new request; a mismatch in any one of the
 * checks below returns false.
 */
using System;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.Data
{
	internal class DataRangeCompatibility : IDataRangeCompatibility
	{
		public bool IsCompatible(IRequest request, IDataResult result)
		{
			if (request.Flags.HasBitFlag(DataRequestFlags.SparseDataRequest) !=
			    result.Request.Flags.HasBitFlag(DataRequestFlags.SparseDataRequest))
			{
				return false;
			}

			// The axis mappings must be the very same object; equal but separate instances are
			// rejected.
			if (!ReferenceEquals(((IBaseRequest)request).AxisMappingInstance, ((IBaseRequest)result.Request).AxisMappingInstance))
			{
				return false;
			}

			if (!ExtendedMath.IsApproximately(request.DesiredInterval, result.Request.DesiredInterval, 1e-05))
			{
				return false;
			}

			if (request.SampleMode != result.Request.SampleMode)
			{
				return false;
			}

			// Because double.Epsilon is the smallest positive double, any nonzero frequency
			// difference fails this test, so the frequencies must match exactly.
			if (Math.Abs(((IBaseRequest)request).DataRange.Frequency - ((IBaseRequest)result.Request).DataRange.Frequency) >= double.Epsilon)
			{
				return false;
			}

			return true;
		}
	}
}
