/*
 * A lap paired with a session id and a set id.
 */
using System;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Data
{
  public interface INewLapData
  {
    ILap Lap { get; }
    Guid SessionId { get; }
    Guid SetId { get; }
  }
}
