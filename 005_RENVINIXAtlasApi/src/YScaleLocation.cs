/*
 * Where a y scale sits: off, left, right or automatic.
 */
namespace RENVINIX.Atlas.Api
{
  public enum YScaleLocation
  {
    Off,
    Left,
    Right,
    Auto
  }
}
