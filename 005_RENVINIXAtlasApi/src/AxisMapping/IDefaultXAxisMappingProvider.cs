/*
 * Exposes a default x-axis mapping instance that callers can read or replace.
 */
namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IDefaultXAxisMappingProvider
  {
    IXAxisMappingInstance DefaultXAxisMappingInstance { get; set; }
  }
}
