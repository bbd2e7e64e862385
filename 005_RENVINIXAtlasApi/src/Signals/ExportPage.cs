/*
 * Signal whose payload is an ExportPageData holding a file name and page.
 */
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class ExportPage : SignalBase<ExportPageData>
    {
        public ExportPage(ExportPageData data) : base(data)
        {
        }
    }
}
