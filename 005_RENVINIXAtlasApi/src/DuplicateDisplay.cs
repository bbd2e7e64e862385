/*
 * Defines a signal type that only passes its Display to the SignalBase constructor.
 */
namespace RENVINIX.Atlas.Api
{
    using RENVINIX.Atlas.Api.Core.Signals;
    using RENVINIX.Atlas.Api.Model;

    public sealed class DuplicateDisplay : SignalBase<Display>
    {
        public DuplicateDisplay(Display data) : base(data)
        {
        }
    }
}
