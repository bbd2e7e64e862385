/*
 * Works with a primary and a compare lap duration, fitting a value and comparing durations as a
 * percentage.
 */
namespace RENVINIX.Atlas.Api.Data
{
  public interface IAutoFitHelper
  {
    double AutoFitValue(double value, double primaryLapDuration, double compareLapDuration);

    double CalculatePercentageDifference(double masterDuration, double compareDuration);
  }
}
