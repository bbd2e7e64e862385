/*
 * The three cursor modes: gradient, cross-hair and value.
 */
namespace RENVINIX.Atlas.Api.Cursors
{
  public enum CursorMode
  {
    Gradient,
    CrossHair,
    Value
  }
}
