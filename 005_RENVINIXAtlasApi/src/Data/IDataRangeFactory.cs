/*
 * Builds an IDataRange from start and end values.
 */
namespace RENVINIX.Atlas.Api.Data
{
  public interface IDataRangeFactory
  {
    IDataRange Create(long start, long end);
  }
}
