/*
 * Links an alias used by a mapping to a settable parameter identifier.
 */
namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingParameterInput
  {
    string Alias { get; }
    string ParameterIdentifier { get; set; }
  }
}
