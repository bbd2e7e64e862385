/*
 * Pairs a lap with a double value for that lap.
 */
namespace RENVINIX.Atlas.Api.Data
{
  public interface IEosStatistic
  {
    ILap Lap { get; }
    double EosValue { get; }
  }
}
