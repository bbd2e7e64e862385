/*
 * A disposable loop that registers named updateables, pauses, resumes or steps one by instance id,
 * and exposes stats.
 */
using System;

namespace RENVINIX.Atlas.Api
{
  public interface IUpdateLoop : IDisposable
  {
    IUpdateLoopStats Stats { get; }

    void Pause(Guid instanceId);
    void Register(IUpdateable updateable, string name);
    void Resume(Guid instanceId);
    void Step(Guid instanceId);
    void Unregister(IUpdateable updateable);
  }
}
