/*
 * Holds a named group of plugins in an observable collection, so code watching AtlasPlugins is
 * told when plugins are added or removed.
 */
using System.Collections.ObjectModel;
using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Platform.Plugins
{
    internal class AtlasPluginGroup : IAtlasPluginGroup
    {
        public AtlasPluginGroup(string name)
        {
            Name = name;
            AtlasPlugins = new ObservableCollection<IAtlasPlugin>();
        }

        public ObservableCollection<IAtlasPlugin> AtlasPlugins { get; set; }

        public string Name { get; set; }
    }
}
