/*
 * A key-value pair whose key is fixed and whose value can be set.
 */
namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IDetail
  {
    string Key { get; }

    string Value { get; set; }
  }
}
