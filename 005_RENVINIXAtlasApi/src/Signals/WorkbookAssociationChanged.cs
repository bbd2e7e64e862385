using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Occurs when the current set number association has been changed. This gets sent because it needs to refresh the current parameter caches.
    /// </summary>
    public sealed class WorkbookAssociationChanged : SignalBase<int>
    {
        /// <summary>
        /// Receivers refresh their parameter caches for this set number.
        /// </summary>
        public WorkbookAssociationChanged(int setNumber) : base(setNumber)
        {
            
        }
    }
}
