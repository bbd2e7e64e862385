/*
 * Plugin contract: a Guid, a name, a display name, an enable switch and an Initialise step, plus
 * assembly version strings.
 */
using System;

namespace RENVINIX.Atlas.Api.Plugins
{
    public interface IAtlasPlugin : IPluginVersionInfo
    {
        Guid Identifier { get; }

        bool IsEnabled { get; set; }

        string Name { get; }

        string DisplayName { get; }

        void Initialise();
    }
}
