/*
 * The x-axis runs on time or on a generic mapped value.
 */
namespace RENVINIX.Atlas.Api
{
  public enum XAxisMode
  {
    Time,
    Generic
  }
}
