/*
 * Moves display property values between a display's own local settings and workbook-wide global
 * defaults shared by displays of the same type. GetPropertyLevel decides where a value currently
 * lives: local if the display model holds a non-null value, global if the current workbook's
 * display entry of that type does, otherwise none. The make and force operations read the
 * effective value, clear local copies, write it through the workbook service, and finish with a
 * WorkbookDisplayPropertyChanged signal so listeners can refresh. The clipboard and clone services
 * are only passed through as properties.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using Model = RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Displays
{
    internal sealed class DisplayPropertyService : IDisplayPropertyService
    {
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private readonly IWorkbookService workbookService;

        public DisplayPropertyService(ILogger logger, ISignalBus signalBus, IWorkbookService workbookService,
            IClipboardService clipBoardService, ICloneService cloneService)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.workbookService = workbookService;

            ClipboardService = clipBoardService;
            CloneService = cloneService;
        }

        public IClipboardService ClipboardService { get; }

        public ICloneService CloneService { get; }


        public void ClearGlobalValue(string displayType, string propertyName)
        {
            // The signal is sent without checking whether the workbook held a value for the name.
            workbookService.ClearDisplayPropertyValue(displayType, propertyName);
            signalBus.Send(
                new WorkbookDisplayPropertyChanged(displayType, propertyName));
        }

        public void ClearLocalValue(Model.Display display, string valueName)
        {
            // Removes stored entries whose name matches exactly and case-sensitively; the signal
            // is sent only when RemoveAllProperties reports success.
            var success = display.RemoveAllProperties(s => string.Equals(s.PropertyName, valueName));
            if (success)
            {
                signalBus.Send(
                    new WorkbookDisplayPropertyChanged(display.DisplayType, valueName));
            }
        }

        public void ForceGlobalValue(IDisplayPropertiesViewModel displayPropertiesViewModel, string valueName)
        {
            // For a global property this reads the display model, which holds null at that level,
            // so the workbook fallback below supplies the value.
            var value = GetCurrentPropertyValue(displayPropertiesViewModel, valueName);

            if (value == null && GetPropertyLevel(displayPropertiesViewModel.DisplayViewModel.Display, valueName) == PropertyLevel.Global)
            {
                var workbookDisplay = workbookService.CurrentWorkbook.Displays.FirstOrDefault(x =>
                    x.DisplayType == displayPropertiesViewModel.DisplayViewModel.Display.DisplayType);

                if (workbookDisplay != null)
                {
                    value = workbookDisplay.GetValue<object>(valueName);
                }
            }

            if (value == null)
            {
                return;
            }

            // Local values of this name are cleared for the whole display type, through the bus
            // and then in every page's display tree, so the workbook value is left as the one
            // source.
            signalBus.Send(new ClearDisplayModelProperty(displayPropertiesViewModel.DisplayViewModel.Display.DisplayType,
                valueName));

            var pages = workbookService.CurrentWorkbook.Pages;

            foreach (var p in pages)
            {
                RemoveModelPropertyFromDisplays(p.Displays, displayPropertiesViewModel.DisplayViewModel.Display.DisplayType, valueName);
            }

            // forceGlobal true lets the write go ahead even when the property now reads as global.
            UpdateGlobalValue(displayPropertiesViewModel, valueName, value, true);
        }

        public PropertyLevel GetPropertyLevel(Model.Display model, string propertyName)
        {
            if (model == null)
            {
                return PropertyLevel.None;
            }

            // A stored null counts as unset, so a display holding null falls through to the
            // workbook check.
            if (model.GetValue<object>(propertyName) != null)
            {
                return PropertyLevel.Local;
            }

            var workbookDisplay =
                workbookService.CurrentWorkbook.Displays.FirstOrDefault(x => x.DisplayType == model.DisplayType);

            // Only the first workbook display entry with a matching type is consulted.
            return workbookDisplay?.GetValue<object>(propertyName) != null ? PropertyLevel.Global : PropertyLevel.None;
        }

        public void MakeGlobalValue(IDisplayPropertiesViewModel displayPropertiesViewModel, string valueName)
        {
            var value = GetCurrentPropertyValue(displayPropertiesViewModel, valueName);
            // Unlike ForceGlobalValue, this leaves other displays' local values alone and does
            // nothing when the property is already global.
            UpdateGlobalValue(displayPropertiesViewModel, valueName, value, false);
        }

        private object GetCurrentPropertyValue(IDisplayPropertiesViewModel displayPropertiesViewModel, string valueName)
        {
            object value = null;

            switch (GetPropertyLevel(displayPropertiesViewModel.DisplayViewModel.Display, valueName))
            {
                case PropertyLevel.None:
                {
                    // With no stored value, the current value comes from the view model's public
                    // property of the same name via reflection; if no such property exists, the
                    // value is null.
                    var prop = displayPropertiesViewModel.DisplayViewModel.GetType().GetProperty(valueName);
                    value = prop?.GetValue(displayPropertiesViewModel.DisplayViewModel);
                    break;
                }

                case PropertyLevel.Local:
                case PropertyLevel.Global:
                    value = displayPropertiesViewModel.DisplayViewModel.Display.GetValue<object>(valueName);
                    break;
            }

            return value;
        }

        private void RemoveModelPropertyFromDisplays(IEnumerable<Model.Display> displays, string displayType, string propertyName)
        {
            foreach(var d in displays)
            {
                if (d.DisplayType == displayType)
                {
                    d.RemoveAllProperties(s => string.Equals(s.PropertyName, propertyName));
                }

                // Recursion enters the children of every display, matching or not, so nested
                // displays of the type are reached under any parent.
                RemoveModelPropertyFromDisplays(d.Displays, displayType, propertyName);
            }
        }

        private void UpdateGlobalValue(IDisplayPropertiesViewModel displayPropertiesViewModel, string valueName,
            object value, bool forceGlobal)
        {
            var activeDisplay = displayPropertiesViewModel.DisplayViewModel;

            switch (GetPropertyLevel(displayPropertiesViewModel.DisplayViewModel.Display, valueName))
            {
                case PropertyLevel.Local:
                    // A local value is moved up: it is removed here, then written as the workbook
                    // value below.
                    displayPropertiesViewModel.DisplayViewModel.Display.RemoveValue(valueName);
                    break;
                case PropertyLevel.Global:
                    if (!forceGlobal)
                    {
                        logger.Trace(
                            "Make Global value for parameter which is already global, doing nothing: {0}, Property: {1}",
                            displayPropertiesViewModel.DisplayViewModel.Display.Name, valueName);
                        return;
                    }

                    break;
            }

            logger.Trace("Make Global value for display: {0}, Property: {1}, Value: {2}", activeDisplay.Display.Name,
                valueName, value);

            // Global values are stored per display type, with the active display's scope identity
            // passed alongside.
            workbookService.SetDisplayPropertyValue(activeDisplay.ScopeIdentity.Identity,
                activeDisplay.Display.DisplayType, valueName, value);

            signalBus.Send(
                new WorkbookDisplayPropertyChanged(activeDisplay.Display.DisplayType, valueName));
        }
    }
}
