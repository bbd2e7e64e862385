/*
 * A dialog window and view that exposes, read-only, the x-axis mapping registration chosen in it.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping
{
    internal interface IXAxisMappingPluginSelectorWindow : IDialogWindow, IView
    {
        public IXAxisMappingRegistration SelectedXAxisMappingRegistration { get; }
    }
}
