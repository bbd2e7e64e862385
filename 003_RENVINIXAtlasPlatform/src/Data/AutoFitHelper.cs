using System;
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Platform.Data
{
	internal class AutoFitHelper : IAutoFitHelper
	{
		/// <summary>
		/// Scales a value by the lap ratio, e.g. 30 on a 90 s primary lap with a 99 s compare lap
		/// gives 33. A zero primary duration divides by zero.
		/// </summary>
		public double AutoFitValue(double currentValue, double primaryLapDuration, double compareLapDuration)
		{
			return currentValue * compareLapDuration / primaryLapDuration;
		}

		/// <summary>
		/// The size of the difference: a percentage of the master for faster compare laps, of the
		/// compare for slower ones, e.g. 100 vs 110 gives about 9.09. The pipeline auto-fits only a
		/// positive difference within its limit.
		/// </summary>
		public double CalculatePercentageDifference(double masterDuration, double compareDuration)
		{
			if (compareDuration < masterDuration)
			{
				return Math.Abs((masterDuration - compareDuration) / masterDuration * 100);
			}

			return Math.Abs((compareDuration - masterDuration) / compareDuration * 100 * -1);
		}
	}
}
