/*
 * A range held as doubles, with settable start and end and a read-only length.
 */
namespace RENVINIX.Atlas.Api.Data
{
  public interface IGenericDataRange
  {
    double End { get; set; }
    double Length { get; }
    double Start { get; set; }
  }
}
