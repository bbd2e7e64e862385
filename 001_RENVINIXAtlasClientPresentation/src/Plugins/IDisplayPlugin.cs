/*
 * Describes a display plugin by its type, icon URI, view and view model types.
 */
using System;

namespace RENVINIX.Atlas.Client.Presentation.Plugins
{
    public interface IDisplayPlugin
    {
        Type DisplayPluginType { get; }

        string IconUri { get; }

        Type View { get; }

        Type ViewModel { get; }
    }
}
