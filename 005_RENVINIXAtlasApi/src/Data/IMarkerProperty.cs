/*
 * One editable marker property: name, label, value, format, description and unit, all strings.
 */
namespace RENVINIX.Atlas.Api.Data
{
  public interface IMarkerProperty
  {
    string Name { get; set; }
    string Label { get; set; }
    string Value { get; set; }
    string Format { get; set; }
    string Description { get; set; }
    string Unit { get; set; }
  }
}
