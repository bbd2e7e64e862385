/*
 * A lap in a session, with number, id, name and start time. End time and lap time may be null. It
 * also carries pit lane, in, out and significance flags. IsFastest is settable and has a matching
 * IsFastestChanged event.
 */
using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data
{
  public interface ILap
  {
    event EventHandler<IsFastestChangedEventArgs> IsFastestChanged;

    long? EndTime { get; }
    string Identifier { get; }
    bool IsFastest { get; set; }
    bool IsInbound { get; }
    bool IsOutbound { get; }
    bool IsPitLane { get; }
    bool IsSignificantLap { get; }
    int LapId { get; }

    long? LapTime { get; }

    string Name { get; }
    short Number { get; }
    SessionKey SessionKey { get; }
    long StartTime { get; }

    TriggerSource TriggerSource { get; }

    string GetLapName(bool isFastestLap);
  }
}
