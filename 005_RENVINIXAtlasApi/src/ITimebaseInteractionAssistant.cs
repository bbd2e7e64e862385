/*
 * Sets a composite session's timebase either from a TimebaseSource or from explicit start and end
 * times, and exposes the actual minimum timebase.
 */
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api
{
  public interface ITimebaseInteractionAssistant
  {
    long ActualMinimumTimebase { get; }

    void SetTimebase(ICompositeSessionController compositeSession, TimebaseSource timebaseSource);
    void SetTimebase(ICompositeSessionController compositeSession, long timebaseStart, long timebaseEnd);
  }
}
