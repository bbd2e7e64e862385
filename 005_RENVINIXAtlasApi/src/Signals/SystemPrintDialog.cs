/*
 * Signal whose payload is the Display to print, passed straight to SignalBase; the class is not
 * sealed.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    public class SystemPrintDialog : SignalBase<Display>
    {
        /// <param name="data">The <see cref="Display"/> to print.</param>
        public SystemPrintDialog(Display data) : base(data)
        {
        }
    }
}
