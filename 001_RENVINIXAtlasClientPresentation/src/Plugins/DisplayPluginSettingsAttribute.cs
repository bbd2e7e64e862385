/*
 * Class-level attribute carrying one integer setting, ParametersMaxCount, for a display plugin
 * class.
 */
using System;

namespace RENVINIX.Atlas.Client.Presentation.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DisplayPluginSettingsAttribute : Attribute
    {
        public int ParametersMaxCount { get; set; }
    }
}
