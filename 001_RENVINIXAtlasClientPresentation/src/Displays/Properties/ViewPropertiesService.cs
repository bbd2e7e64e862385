/*
 * Reads and writes named properties of one display model, resolving reads against the workbook
 * that is current at each call. Property names default to the calling member's name through
 * CallerMemberName.
 */
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Workbooks;

namespace RENVINIX.Atlas.Client.Presentation.Displays.Properties
{
    //
    // Summary:
    //     Provides property and value access to the displays properties
    internal sealed class ViewPropertiesService : IViewPropertiesService
    {
        private readonly Display displayModel;

        private readonly IWorkbookService workbookService;

        internal ViewPropertiesService(IWorkbookService workbookService, Display displayModel)
        {
            this.workbookService = workbookService;
            this.displayModel = displayModel;
        }

        public T ReadProperty<T>(T defaultValue, [CallerMemberName] string propertyName = "")
        {
            // The current workbook is fetched on every read, so a workbook switch takes effect on
            // the next read.
            return displayModel.GetModelValue(workbookService.CurrentWorkbook, defaultValue, propertyName);
        }

        public void SaveProperty<T>(T storage, T value, [CallerMemberName] string propertyName = "")
        {
            // Stores value on the display model under propertyName, e.g. a call from a property
            // setter named Scale writes under "Scale".
            SetPropertyValue(value, propertyName);
        }

        private void SetPropertyValue<T>(T item, [CallerMemberName] string propertyName = "")
        {
            displayModel.SetValue(propertyName, item);
        }
    }
}
