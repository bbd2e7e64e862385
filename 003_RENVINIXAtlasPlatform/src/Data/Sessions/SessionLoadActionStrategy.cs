/*
 * Names the load and unload request kinds, and a factory that binds a session service into a
 * strategy that processes session load requests.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;

namespace RENVINIX.Atlas.Platform.Data.Sessions;

public enum SessionRequestType
{
    SessionLoad,
    SessionUnload
}

internal interface ISessionLoadActionStrategyFactory
{
    ISessionLoadActionStrategy Create(ISessionService sessionService);
}

internal interface ISessionLoadActionStrategy
{
    void ProcessSessionLoadAction(ISessionLoadRequest sessionLoadRequest);
}
