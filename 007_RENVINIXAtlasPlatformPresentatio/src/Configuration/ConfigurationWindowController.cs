/*
 * Connects the configuration window to the configuration service and the view register. It builds
 * the category list, maps a selected sub-category to its registered view and raises ViewChanged
 * with that view, and passes save, reload and undo to the service. The service is stored through
 * an as cast to IInternalConfigurationService, and SaveChanges casts it back to
 * IConfigurationService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    internal sealed class ConfigurationWindowController: IConfigurationWindowController
    {
        #region Fields

        private readonly IInternalConfigurationService configurationService;
        private readonly IConfigurationViewRegister configurationViewRegister;

        #endregion

        #region Constructor

        public ConfigurationWindowController(IConfigurationService configurationService, IConfigurationViewRegister configurationViewRegister)
        {
            this.configurationService = configurationService as IInternalConfigurationService;
            this.configurationViewRegister = configurationViewRegister;
        }

        #endregion

        #region IConfigurationWindowController implementation

        public event EventHandler<ConfigurationViewEventArgs> ViewChanged;

        public IList<ICategory> LoadCategories()
        {
            var views = GetNotRegisteredViews();

            // The names of "Plugins" sub-categories that have no registered view are passed into
            // the service's category lookup.
            return configurationService.GetRegisteredCategories("Plugins", views);
        }

        public void OnSelectedCategoryChanged(ICategoryElement category)
        {
            LoadAssociatedView(category);
        }

        public void SaveChanges()
        {
            ((IConfigurationService) configurationService).SaveChanges();
        }

        public void TriggerReloadConfiguration()
        {
            configurationService.TriggerReloadConfiguration();
        }

        public void UndoPendingChanges()
        {
            configurationService.UndoPendingChanges();
        }

        #endregion

        #region Private Methods

        private List<string> GetNotRegisteredViews()
        {
            var viewExceptions = new List<string>();
            // SingleOrDefault gives null when no category is named "Plugins" and throws when more
            // than one is.
            var category = configurationService.ConfigurationCategories.SingleOrDefault(x => x.Name == "Plugins");

            if (category is null) { return viewExceptions; }

            foreach (var subCategory in category.SubCategories)
            {
                try
                {
                    // Used only as a probe, and its result is discarded: any exception marks the
                    // name as unregistered, so with sub-categories A and B and only A registered,
                    // the list is ["B"].
                    configurationViewRegister.FindRegisteredView(subCategory.Name);
                }
                catch (Exception)
                {
                    viewExceptions.Add(subCategory.Name);
                }
            }

            return viewExceptions;
        }

        private void LoadAssociatedView(ICategoryElement category)
        {
            // Only subcategories should have an associated view.
            if (category is not SubCategoryModel subCategory) { return; }

            // Unlike the probe above, an exception here is not caught.
            var view = configurationViewRegister.FindRegisteredView(subCategory.Name);

            OnViewChanged(view);
        }

        private void OnViewChanged(object view)
        {
            // With no subscribers, nothing is raised.
            if (ViewChanged is null) { return; }

            ViewChanged(this, new ConfigurationViewEventArgs(view));
        }

        #endregion
    }
}
