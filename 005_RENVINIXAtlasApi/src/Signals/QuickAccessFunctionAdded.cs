using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Functions;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// This signal is sent from the <see cref="Data.DataManagement"/> when a new Quick Access `Favourite` function has been added.
    /// </summary>
    /// <remarks>It alerts the system to trigger a rebuild of the Quick Access Function Library plugin.</remarks>
    public sealed class QuickAccessFunctionAdded : SignalBase<IFunctionDefinition>
    {
        /// <summary>
        /// Receivers rebuild the Quick Access library in response to this function definition.
        /// </summary>
        public QuickAccessFunctionAdded(IFunctionDefinition data) : base(data)
        {

        }
    }
}
