/*
 * Named group of plugins in an observable collection, which raises change notifications when
 * members are added or removed.
 */
using System.Collections.ObjectModel;

namespace RENVINIX.Atlas.Api.Plugins
{
    public interface IAtlasPluginGroup
    {
        ObservableCollection<IAtlasPlugin> AtlasPlugins { get; set; }

        string Name { get; set; }
    }
}
