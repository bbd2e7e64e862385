/*
 * Registers plugins under group names and queries them: all groups, all plugins of a type, or only
 * enabled ones by group or by type.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Plugins
{
    public interface IAtlasPluginManager
    {
        void Add(string groupName, IAtlasPlugin atlasPlugin);
        
        IEnumerable<IAtlasPluginGroup> GetAllPluginGroups();
        
        IEnumerable<T> GetAllPluginsOfType<T>();
        
        IEnumerable<IAtlasPlugin> GetEnabledPlugins(string groupName);
        
        IEnumerable<T> GetEnabledPluginsOfType<T>();
    }
}
