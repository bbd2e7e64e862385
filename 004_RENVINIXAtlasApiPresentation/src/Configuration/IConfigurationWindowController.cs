using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Api.Presentation.Configuration
{
    /// <summary>
    /// These methods are used by implementations of ConfigurationWindowViewModelBase.
    /// </summary>
    public interface IConfigurationWindowController
    {
        /// <summary>
        /// This event is raised any time the view is changed
        /// </summary>
        event EventHandler<ConfigurationViewEventArgs> ViewChanged;

        /// <summary>
        /// For all config plugins that implement "GetCategories", calls that plugin and returns the result.
        /// </summary>
        /// <returns>Categories for configuration window.</returns>
        IList<ICategory> LoadCategories();

        /// <summary>
        /// Triggers an update to the UI
        /// </summary>
        /// <param name="category"></param>
        void OnSelectedCategoryChanged(ICategoryElement category);

        /// <summary>
        /// Do any configuration plugin save actions, save the configuration provider, publish configuration updated to signal bus, etc.
        /// </summary>
        void SaveChanges();

        /// <summary>
        /// Trigger a "configuration updated" signal in the signal bus.
        /// </summary>
        void TriggerReloadConfiguration();

        /// <summary>
        /// Call any configuration plugin undo pending changes plugins.
        /// </summary>
        void UndoPendingChanges();
    }
}
