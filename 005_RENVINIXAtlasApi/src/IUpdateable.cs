/*
 * Receives an Update call carrying the elapsed TimeSpan.
 */
using System;

namespace RENVINIX.Atlas.Api
{
  public interface IUpdateable
  {
    void Update(TimeSpan elapsedTime);
  }
}
