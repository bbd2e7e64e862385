/*
 * Defines a signal that carries an IDisplayViewModel as its payload, handed straight to
 * SignalBase.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    public class DisplayAdded : SignalBase<IDisplayViewModel>
    {
        public DisplayAdded(IDisplayViewModel data) : base(data)
        {
        }
    }
}
