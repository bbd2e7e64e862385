/*
 * Signal that carries a Workbook, passed to the constructor, as its data.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    public sealed class WorkbookSaved : SignalBase<Workbook>
    {
        public WorkbookSaved(Workbook data)
            : base(data)
        {
        }
    }
}
