/*
 * Signal that carries an IScopeIdentity and adds nothing to SignalBase.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals;

public sealed class WindowMoved(IScopeIdentity data) : SignalBase<IScopeIdentity>(data)
{
}
