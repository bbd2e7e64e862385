/*
 * Keeps a map from sub-category name to a lazily created configuration view, and makes sure the
 * owning category is active in the configuration service. Register first registers the view and
 * view model with the view service under a "Configuration." prefixed name, then stores a Lazy that
 * asks the view service for the view; RegisterView stores an already built view instead. Both then
 * look the category up among all known categories and, if it is not yet in the active list, add it
 * and save. FindRegisteredView resolves the Lazy, so a view is built on first lookup and the same
 * instance is returned afterwards. A missing view or an unknown category is logged and thrown as
 * ConfigurationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autofac.Core;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Views;

internal class ConfigurationViewRegister : IConfigurationViewRegister
{
    private const string ConfigurationViewNameFormatter = "Configuration.{0}";

    private readonly IInternalConfigurationService configurationService;

    private readonly IViewService viewService;

    private readonly ILogger logger;

    /// <summary>
    /// Keyed by sub-category name with the default case-sensitive comparer; Add throws
    /// ArgumentException when a sub-category is registered twice.
    /// </summary>
    private readonly Dictionary<string, Lazy<object>> configurationViews = new();

    public ConfigurationViewRegister(IConfigurationService configurationService, IViewService viewService, ILogger logger)
    {
        this.configurationService = configurationService as IInternalConfigurationService;
        this.viewService = viewService;
        this.logger = logger;
    }

    public object FindRegisteredView(string categoryName)
    {
        object result = null;
        if (this.configurationViews.TryGetValue(categoryName, out Lazy<object> view))
        {
            result = view.Value;
        }
        else
        {
            string message = $"Failed to find the registered configuration view by category: {categoryName}.";
            // RaiseRegistrationError always throws, so a missing category never returns null to
            // the caller.
            this.RaiseRegistrationError(message);
        }

        return result;
    }

    public void RegisterView(string categoryName, string subCategoryName, object view)
    {
        this.configurationViews.Add(subCategoryName, new Lazy<object>(() => view));
        this.AddConfigurationCategory(categoryName);
    }

    public void Register<TView, TViewModel>(string categoryName, string subCategoryName)
        where TView : FrameworkElement
        where TViewModel : class
    {
        // For sub-category "Units" this gives the view name "Configuration.Units".
        string viewName = string.Format(ConfigurationViewNameFormatter, subCategoryName);
        this.viewService.Register<TView, TViewModel>(viewName);
        // The entry is stored before the category check, so it stays in the map even when that
        // check throws.
        this.configurationViews.Add(subCategoryName, new Lazy<object>(() => this.viewService.CreateView(viewName)));

        this.AddConfigurationCategory(categoryName);
    }

    public void RegisterPlugin<TView, TViewModel>(string subCategoryName)
        where TView : FrameworkElement
        where TViewModel : class
    {
        this.Register<TView, TViewModel>("Plugins", subCategoryName);
    }

    private void AddConfigurationCategory(string categoryName)
    {
        ICategory category = this.configurationService.EnumerateCategories().
            FirstOrDefault(c => c.Name.Equals(categoryName, StringComparison.OrdinalIgnoreCase));
        if (category == null)
        {
            string message =
                $"Configuration register failure: the category '{categoryName}' does not exist.";
            this.RaiseRegistrationError(message);
            return;
        }

        // Skips categories that are already active, matched ignoring case, so repeated
        // registrations in one category add and save it only once.
        if (this.configurationService.ConfigurationCategories.
            Any(c => c.Name.Equals(categoryName, StringComparison.OrdinalIgnoreCase)))
        {
            return;
        }

        this.configurationService.ConfigurationCategories.Add(category);
        this.configurationService.SaveChanges();
    }

    private void RaiseRegistrationError(string message)
    {
        this.logger.Error(message);
        throw new ConfigurationException(message);
    }
}
