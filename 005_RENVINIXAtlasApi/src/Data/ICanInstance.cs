/*
 * One CAN message: id, payload bytes, received flag, timestamp and unique key.
 */
using System;

namespace RENVINIX.Atlas.Api.Data
{
  public interface ICanInstance
  {
    uint CanId { get; }
    byte IsReceived { get; }
    byte[] Message { get; }
    long Timestamp { get; }
    Guid UniqueCanDataKey { get; }
  }
}
