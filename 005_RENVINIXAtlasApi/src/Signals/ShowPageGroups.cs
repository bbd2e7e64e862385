/*
 * Signal with no payload; the constructor adds nothing to the base.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class ShowPageGroups : SignalBase
    {
        public ShowPageGroups()
        {

        }
    }
}
