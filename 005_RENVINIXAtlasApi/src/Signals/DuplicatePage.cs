/*
 * Signal whose payload is a single Page, passed straight to SignalBase.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class DuplicatePage : SignalBase<Page>
    {
        public DuplicatePage(Page data) : base(data)
        {
        }
    }
}
