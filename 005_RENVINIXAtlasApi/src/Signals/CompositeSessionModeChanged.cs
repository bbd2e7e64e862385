/*
 * Signal whose payload names a composite session container and carries a composite session
 * controller, wrapped in a details object.
 */
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// CompositeSessionModeChanged.
    /// </summary>
    public sealed class CompositeSessionModeChanged : SignalBase<CompositeSessionModeChangedDetails>
    {
        public CompositeSessionModeChanged(CompositeSessionModeChangedDetails data) : base(data)
        {

        }
    }

    /// <summary>
    /// Has no constructor and public setters, so senders fill it by object initializer; any
    /// property left unset keeps its default.
    /// </summary>
    public sealed class CompositeSessionModeChangedDetails
    {
        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; set; }

        public ICompositeSessionController CompositeSessionController { get; set; }
    }
}
