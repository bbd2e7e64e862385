/*
 * Start and end timestamps, either of which may be null.
 */
namespace RENVINIX.Atlas.Api.Data
{
  public interface IInterval
  {
    long? EndTimestamp { get; set; }
    long? StartTimestamp { get; set; }
  }
}
