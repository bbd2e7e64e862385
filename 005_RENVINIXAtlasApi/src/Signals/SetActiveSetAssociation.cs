using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Requests that the set association be changed to the set with the specified number. <see cref="WorkbookAssociationChanged"/> will be sent out if the set with the specified number exists.
    /// </summary>
    public sealed class SetActiveSetAssociation : SignalBase<int?>
    {
        /// <summary>
        /// Null is allowed by the type; WorkbookAssociationChanged follows only if the set exists.
        /// </summary>
        public SetActiveSetAssociation(int? setNumber) : base(setNumber)
        {
            
        }
    }
}
