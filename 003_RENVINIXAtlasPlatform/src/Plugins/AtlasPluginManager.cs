/*
 * Keeps plugins sorted into named groups, creating a group the first time Add sees its name, and
 * answers queries over them. Groups are matched by case-sensitive string equality and kept in
 * insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Plugins;

namespace RENVINIX.Atlas.Platform.Plugins
{
    internal class AtlasPluginManager : IAtlasPluginManager
    {
        private readonly IList<IAtlasPluginGroup> atlasPluginGroups;
        private readonly ILogger logger;

        public AtlasPluginManager(ILogger logger)
        {
            this.logger = logger;
            atlasPluginGroups = new List<IAtlasPluginGroup>();
        }

        public void Add(string groupName, IAtlasPlugin atlasPlugin)
        {
            IAtlasPluginGroup pluginGroup = atlasPluginGroups.FirstOrDefault(a => a.Name.Equals(groupName));
            if (pluginGroup == null)
            {
                logger.Trace("Adding plugin group {0}", groupName);

                pluginGroup = new AtlasPluginGroup(groupName);
                atlasPluginGroups.Add(pluginGroup);
            }

            // The same plugin can be added more than once; no duplicate check is made.
            pluginGroup.AtlasPlugins.Add(atlasPlugin);
        }

        public IEnumerable<IAtlasPluginGroup> GetAllPluginGroups()
        {
            return atlasPluginGroups;
        }

        public IEnumerable<T> GetAllPluginsOfType<T>()
        {
            if (!atlasPluginGroups.Any())
            {
                return new List<T>();
            }

            // Evaluated lazily, so plugins added after this call still show up when the result is
            // enumerated.
            return atlasPluginGroups.SelectMany(a => a.AtlasPlugins).OfType<T>();
        }

        public IEnumerable<IAtlasPlugin> GetEnabledPlugins(string groupName)
        {
            IAtlasPluginGroup pluginGroup = atlasPluginGroups.FirstOrDefault(a => a.Name.Equals(groupName));
            if (pluginGroup != null)
            {
                // IsEnabled is read when the result is enumerated, not when this method returns.
                return pluginGroup.AtlasPlugins.Where(a => a.IsEnabled);
            }

            IEnumerable<IAtlasPlugin> emptyCollection = new List<IAtlasPlugin>();

            return emptyCollection;
        }

        public IEnumerable<T> GetEnabledPluginsOfType<T>()
        {
            // ToList fixes which plugins match the type now; only their enabled state is checked
            // later.
            List<T> pluginsOfType = GetAllPluginsOfType<T>().ToList();
            if (!pluginsOfType.Any())
            {
                return new List<T>();
            }

            // The cast holds because every item came from an IAtlasPlugin collection.
            return pluginsOfType.Where(a => ((IAtlasPlugin)a).IsEnabled);
        }
    }
}
