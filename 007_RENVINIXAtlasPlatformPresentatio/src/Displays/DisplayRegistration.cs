/*
 * Plain mutable record of what is registered for one display type: its view and view-model types,
 * properties view names, menu and toolbar entries and capabilities, filled in step by step by the
 * display registry.
 */
using System;
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Displays
{
    internal sealed class DisplayRegistration : IDisplayRegistration
    {
        public string DisplayName { get; set; }

        /// <summary>
        /// Holds "&lt;name&gt;.DisplayProperties" once a properties view is registered, and null
        /// before that.
        /// </summary>
        public string DisplayPropertiesName { get; set; }

        public string ParameterPropertiesName { get; set; }

        public Type DisplayPropertiesViewModelType { get; set; }

        public Type DisplayPropertiesViewType { get; set; }

        public Type DisplayViewModelType { get; set; }

        public Type DisplayViewType { get; set; }

        public IDisplayInitiatorRegistration MenuRegistration { get; set; }

        public IDisplayInitiatorRegistration ToolbarRegistration { get; set; }

        public DisplayCapabilities DisplayCapabilities { get; set; }
    }
}
