/*
 * Declares a display that exposes its own time base as an IDataRange.
 */
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
  public interface IDisplayPrivateTimeBase
  {
    IDataRange GetPrivateTimeBase();
  }
}
