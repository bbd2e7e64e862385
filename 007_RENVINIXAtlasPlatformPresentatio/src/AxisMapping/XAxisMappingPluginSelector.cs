/*
 * Shows a modal dialog for picking an x-axis mapping plug-in and returns the chosen registration.
 * It returns null when the window cannot be created or the dialog is not confirmed.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    internal sealed class XAxisMappingPluginSelector : IXAxisMappingPluginSelector
    {
        private readonly ILogger logger;
        private readonly IViewFactory viewFactory;

        public XAxisMappingPluginSelector(IViewFactory viewFactory, ILogger logger)
        {
            this.viewFactory = viewFactory;
            this.logger = logger;
        }

        public IXAxisMappingRegistration SelectXAxisMappingPlugin(IWindow owner)
        {
            // The dialog is requested from the view factory by name, with the given owner. A null
            // view is logged as an error rather than thrown.
            IXAxisMappingPluginSelectorWindow selectorWindow = viewFactory.CreateView<IXAxisMappingPluginSelectorWindow>(
                "XAxisMappingPluginsWindow", owner);
            if (selectorWindow == null)
            {
                logger.Error("Failed to create window for x-axis mapping plug-in selector");
                return null;
            }

            bool? dialogResult = selectorWindow.ShowDialog();
            // ShowDialog gives null or false when the dialog is cancelled or closed without
            // confirmation. Only true goes on to read the selection.
            if (!dialogResult.HasValue || !dialogResult.Value)
            {
                return null;
            }

            return selectorWindow.SelectedXAxisMappingRegistration;
        }
    }
}
