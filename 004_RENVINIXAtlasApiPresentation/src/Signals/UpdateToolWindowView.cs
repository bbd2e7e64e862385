/*
 * Signal that carries ToolWindowDetails and adds nothing to SignalBase.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Presentation.Signals;

public sealed class UpdateToolWindowView(ToolWindowDetails data) : SignalBase<ToolWindowDetails>(data)
{
}
