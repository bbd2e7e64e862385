/*
 * Event data carrying a Workbook, which is fixed at construction.
 */
using System;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.Workbooks
{
    public sealed class WorkbookEventArgs : EventArgs
    {
        public WorkbookEventArgs(Workbook workbook)
        {
            this.Workbook = workbook;
        }
        
        public Workbook Workbook { get; private set; }
    }
}
