/*
 * Panning states: stopped, automatic, manual, drag or offset.
 */
namespace RENVINIX.Atlas.Api
{
  public enum PanningMode
  {
    Stopped,
    Auto,
    Manual,
    Drag,
    Offset
  }
}
