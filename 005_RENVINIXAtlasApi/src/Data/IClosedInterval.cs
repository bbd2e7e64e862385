/*
 * An interval with required start and end times, unlike the nullable ones in IInterval.
 */
namespace RENVINIX.Atlas.Api.Data
{
  public interface IClosedInterval
  {
    long EndTime { get; }
    long StartTime { get; }
  }
}
