/*
 * One of the four sides: left, top, right or bottom.
 */
namespace RENVINIX.Atlas.Api
{
  public enum Position
  {
    Left,
    Top,
    Right,
    Bottom
  }
}
