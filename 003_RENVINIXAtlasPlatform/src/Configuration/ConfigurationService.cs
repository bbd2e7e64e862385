/*
 * Keeps an application's settings in memory as a tree of categories, sub-categories, single-value
 * settings and named multi-instance settings whose instances hold key/value details. The tree is
 * loaded from a configuration section that the repository provides. Reads and writes go through
 * the category and sub-category lookups, which can also create missing nodes. Every change sets
 * IsDirty, and nothing reaches storage until SaveChanges runs. UndoPendingChanges reloads the tree
 * from the repository instead. The categories cache is rebuilt from the section by
 * RefreshCategories, and userConfigurationLock guards that cache and the saving of the
 * configuration object.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Services;

namespace RENVINIX.Atlas.Platform.Configuration
{
    internal class ConfigurationService : IInternalConfigurationService
    {
        /// <summary>
        /// Type tags stored on each setting; GetSetting compares against them when a typed lookup
        /// or creation is requested.
        /// </summary>
        private const string SettingTypeBoolean = "boolean";
        private const string SettingTypeInteger = "integer";
        private const string SettingTypeString = "string";
        /// <summary>
        /// Name of the section read from the loaded configuration; if the section is absent, the
        /// tree stays empty and no defaults are registered.
        /// </summary>
        private const string UserConfigurationSection = "applicationConfiguration";

        private readonly IConfigurationRepository configurationRepository;
        private readonly IConfigurationCleanupService cleanupService;
        private readonly ILogger logger;

        /// <summary>
        /// Guards replacement and reading of the categories cache, loading of userConfiguration and
        /// saving; the lock is re-entrant on one thread, so CleanupConfiguration can call
        /// SaveChanges while holding it.
        /// </summary>
        private readonly object userConfigurationLock = new object();

        /// <summary>
        /// Section object that new category elements are added to; RefreshCategories rebuilds the
        /// model list from it.
        /// </summary>
        private ApplicationConfigurationSection atlasConfiguration;
        /// <summary>
        /// Model list built from the section's category elements; all lookups search this list, not
        /// the section directly.
        /// </summary>
        private IList<ICategory> categories;
        /// <summary>
        /// Whole configuration object returned by the repository; it is what SaveChanges hands back
        /// for persisting.
        /// </summary>
        private System.Configuration.Configuration userConfiguration;

        public ConfigurationService(
            ILogger logger,
            IConfigurationRepository configurationRepository,
            IConfigurationCleanupService cleanupService)
        {
            this.logger = logger;
            this.configurationRepository = configurationRepository;
            this.cleanupService = cleanupService;

            // Starts empty and is a separate list from the loaded categories cache; only
            // GetRegisteredCategories reads it here.
            ConfigurationCategories = new List<ICategory>();

            // The repository is initialized before Load, which asks it for the configuration
            // object.
            this.configurationRepository.Initialize();

            // Loading comes first so that RegisterDefaultSettings sees the stored values and keeps
            // them. Defaults it adds only set IsDirty and are not saved here.
            Load();
            RegisterDefaultSettings();
        }

        public event EventHandler ConfigurationRefreshed;

        public event EventHandler ConfigurationSaved;

        public IList<ICategory> ConfigurationCategories { get; }

        public bool IsDirty { get; private set; }

        /// <summary>
        /// Returns the cached list itself. The lock only covers reading the field, which
        /// RefreshCategories replaces with a new list on each refresh.
        /// </summary>
        public IEnumerable<ICategory> EnumerateCategories()
        {
            lock (userConfigurationLock)
            {
                return categories;
            }
        }

        /// <summary>
        /// Forces the next SaveChanges to write, even when no tracked write changed anything.
        /// </summary>
        public void MarkAsDirty()
        {
            IsDirty = true;
        }

        /// <summary>
        /// Ensures a named instance exists under a multi-instance setting, creating the category,
        /// sub-category and setting as needed. It returns true early if a single-value setting with
        /// the same name exists, or if the instance is already present. Otherwise it re-finds the
        /// instance after adding it and only then sets IsDirty.
        /// </summary>
        public bool RegisterDefaultInstanceValue(string categoryName, string subCategoryName, string settingName,
            string instanceName)
        {
            // If the setting is already registered, return
            var setting = GetSetting(categoryName, subCategoryName, settingName);
            if (setting != null) return true;

            // Create the category and sub-categories if missing
            var category = GetCategory(categoryName, true);
            if (category == null) return false;

            var subCategory = GetSubCategory(category, subCategoryName, true);
            if (subCategory == null) return false;

            var multiInstanceSetting = GetMultiInstanceSetting(categoryName, subCategoryName, settingName)
                ?? CreateMultiInstanceSetting(categoryName, subCategory, settingName);
            if (multiInstanceSetting == null) return false;
            // An existing instance is left untouched and counts as success, so repeated
            // registration is harmless.
            if (multiInstanceSetting.InstanceSettings.Any(x => x.Name == instanceName)) return true;

            // CreateInstance already adds the instance, so it is not added again here.
            CreateInstance(multiInstanceSetting, instanceName);
            var newInstance =
                multiInstanceSetting.InstanceSettings.FirstOrDefault(x => x.Name == instanceName);

            if (newInstance != null)
            {
                IsDirty = true;
                return true;
            }
            logger.Error("Failed to register default instance value {0}:{1}:{2}:{3}", categoryName, subCategoryName,
                settingName, instanceName);

            return false;
        }

        /// <summary>
        /// String defaults are stored with the "string" type tag. overrideIfEmpty lets a stored
        /// empty value be replaced; see the private overload for the rules.
        /// </summary>
        public bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName,
            string value, bool overrideIfEmpty = false)
        {
            return RegisterDefaultValue(
                categoryName,
                subCategoryName,
                settingName,
                value,
                type: SettingTypeString,
                overrideIfEmpty: overrideIfEmpty);
        }

        /// <summary>
        /// Stored as invariant-culture text, so 1000 becomes "1000" with no group separator,
        /// whatever the current culture.
        /// </summary>
        public bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName, int value, bool overrideIfEmpty = false)
        {
            return RegisterDefaultValue(
                categoryName,
                subCategoryName,
                settingName,
                value.ToString(CultureInfo.InvariantCulture),
                type: SettingTypeInteger,
                overrideIfEmpty: overrideIfEmpty);
        }

        /// <summary>
        /// Invariant formatting keeps '.' as the decimal separator, so 2.5 is stored as "2.5" and
        /// TryGetDoubleValue reads it back with the same culture.
        /// </summary>
        public bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName, double value, bool overrideIfEmpty = false)
        {
            return RegisterDefaultValue(
                categoryName,
                subCategoryName,
                settingName,
                value.ToString(CultureInfo.InvariantCulture),
                type: SettingTypeInteger,
                overrideIfEmpty: overrideIfEmpty);
        }

        /// <summary>
        /// bool.ToString produces "True" or "False". TryGetBooleanValue parses either regardless of
        /// case.
        /// </summary>
        public bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName, bool value, bool overrideIfEmpty = false)
        {
            return RegisterDefaultValue(
                categoryName,
                subCategoryName,
                settingName,
                value.ToString(),
                type: SettingTypeBoolean,
                overrideIfEmpty: overrideIfEmpty);
        }

        /// <summary>
        /// Removes one instance by name. A missing setting or a missing instance is logged as an
        /// error and returns false, with IsDirty unchanged.
        /// </summary>
        public bool RemoveInstance(string categoryName, string subCategoryName, string settingName, string instanceName)
        {
           var multiInstanceSetting = GetMultiInstanceSetting(categoryName, subCategoryName, settingName);
           if( multiInstanceSetting != null )
           {
                var instance =
              multiInstanceSetting.InstanceSettings.FirstOrDefault(x => x.Name == instanceName);
                if (instance == null)
                {
                    logger.Error("Failed to remove instance: '{0}' of setting: '{1}'", instanceName, settingName);
                    return false;
                }
                multiInstanceSetting.RemoveInstance(instance);
                IsDirty = true;
                return true;
           }

            logger.Error("Failed to remove instance: '{0}' of setting: '{1}'", instanceName, settingName);
            return false;
        }

        /// <summary>
        /// Strips sub-categories named in notRegisteredDisplays from the matching entry of
        /// ConfigurationCategories and returns that same list. If no category matches, the list is
        /// returned as is. SingleOrDefault throws if two categories share the name.
        /// </summary>
        public IList<ICategory> GetRegisteredCategories(string category, List<string> notRegisteredDisplays)
        {
            var matchingConfigurationCategory = ConfigurationCategories.SingleOrDefault(x => x.Name == category);
            if (matchingConfigurationCategory is null)
            {
                return ConfigurationCategories;
            }
            foreach (var subCategory in matchingConfigurationCategory.SubCategories.Where(subCategory => notRegisteredDisplays.Any(x => x == subCategory.Name)))
            {
                matchingConfigurationCategory.RemoveSubCategory(subCategory);
            }
            return ConfigurationCategories;
        }

        /// <summary>
        /// Bulk form of RemoveInstance. Missing names only log a warning and the loop continues, so
        /// the names that do exist are still removed and set IsDirty.
        /// </summary>
        public void RemoveInstances(string categoryName, string subCategoryName, string settingName, IList<string> instanceNames)
        {
            var multiInstanceSetting = GetMultiInstanceSetting(categoryName, subCategoryName, settingName);
            if (multiInstanceSetting != null)
            {
                foreach (var instanceName in instanceNames)
                {
                    var instance =
                  multiInstanceSetting.InstanceSettings.FirstOrDefault(x => x.Name == instanceName);
                    if (instance == null)
                    {
                        logger.Warning("Failed to remove instance: '{0}' of setting: '{1}'", instanceName, settingName);
                    }
                    else
                    {
                        multiInstanceSetting.RemoveInstance(instance);
                        IsDirty = true;
                    }
                }
            }
            else
            {
                // instanceNames.Count() is the LINQ extension and counts every requested name, not
                // just the ones that were found.
                logger.Warning("Failed to remove {0} instances of setting: '{1}'", instanceNames.Count(), settingName);
            }
        }

        /// <summary>
        /// Persists the whole configuration object only when something marked the service dirty.
        /// The ConfigurationSaved event is raised while the lock is still held, after the
        /// repository has saved.
        /// </summary>
        public void SaveChanges()
        {
            if (!IsDirty)
            {
                logger.Trace("Not saving changes to application configuration as no changes were detected.");
                return;
            }

            IsDirty = false;

            lock (userConfigurationLock)
            {
                configurationRepository.Save(userConfiguration);

                ConfigurationSaved?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the stored text and parses it; bool.TryParse ignores case and surrounding
        /// whitespace. A missing setting yields false with value false.
        /// </summary>
        public bool TryGetBooleanValue(string categoryName, string subCategoryName, string settingName,
            out bool value)
        {
            if (TryGetStringValue(categoryName, subCategoryName, settingName, out var str))
            {
                return bool.TryParse(str, out value);
            }

            value = false;
            return false;
        }

        public bool TryGetDoubleValue(string categoryName, string subCategoryName, string settingName,
            out double value)
        {
            if (TryGetStringValue(categoryName, subCategoryName, settingName, out var str))
            {
                // NumberStyles.Any with the invariant culture accepts group separators, signs and
                // exponents, so "1,234.5" reads as 1234.5.
                return double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// The names are a deferred Select over the live instance list, so instances added or
        /// removed later show up when the sequence is enumerated.
        /// </summary>
        public bool TryGetInstanceNames(string categoryName, string subCategoryName, string settingName,
            out IEnumerable<string> values)
        {
            var setting = GetMultiInstanceSetting(categoryName, subCategoryName, settingName);
            if (setting != null)
            {
                values = setting.InstanceSettings.Select(x => x.Name);
                return true;
            }
            values = new List<string>();
            return false;
        }

        public bool TryGetInstanceSettings(string categoryName, string subCategoryName, string settingName,
            string instanceName, out IDictionary<string, string> values)
        {
            var setting = GetMultiInstanceSetting(categoryName, subCategoryName, settingName);
            var instance = setting?.InstanceSettings.FirstOrDefault(x => x.Name == instanceName);
            if (instance != null)
            {
                // ToDictionary copies the details into a new dictionary, so edits to it do not
                // reach the setting. Two details sharing a key make it throw ArgumentException.
                values = instance.Details.ToDictionary(x => x.Key, y => y.Value);
                return true;
            }
            values = new Dictionary<string, string>();
            return false;
        }

        public bool TryGetInt32Value(string categoryName, string subCategoryName, string settingName, out int value)
        {
            if (TryGetStringValue(categoryName, subCategoryName, settingName, out var str))
            {
                // NumberStyles.Any also allows thousands separators, so "1,000" parses to 1000; a
                // fractional value such as "12.5" fails.
                return int.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Unlike TryGetInstanceNames, ToList takes a snapshot of the names at call time.
        /// </summary>
        public bool TryGetMultiInstanceSettings(string categoryName, string subCategoryName, string settingName, out IList<string> values)
        {
            var setting = GetMultiInstanceSetting(categoryName, subCategoryName, settingName);
            if (setting != null)
            {
                values = setting.InstanceSettings.Select(a => a.Name).ToList();
                return true;
            }
            values = new List<string>();
            return false;
        }

        /// <summary>
        /// Looks the setting up by name only; its type tag is not checked here, so the typed
        /// readers work on any setting whose text parses.
        /// </summary>
        public bool TryGetStringValue(string categoryName, string subCategoryName, string settingName, out string value)
        {
            var setting = GetSetting(categoryName, subCategoryName, settingName);
            if (setting != null)
            {
                value = setting.Value;
                return true;
            }
            value = string.Empty;
            return false;
        }

        /// <summary>
        /// Writes one detail of one instance. With createIfMissing, any missing setting, instance
        /// or detail along the path is created. Without it, any missing level logs a warning and
        /// returns false. An existing detail is overwritten only if its value differs, so rewriting
        /// the same value leaves IsDirty unchanged but still returns true.
        /// </summary>
        public bool WriteInstanceValue(string categoryName, string subCategoryName, string settingName,
            string instanceName, string key, string value, bool createIfMissing = true)
        {
            var multiInstanceSetting =
                GetMultiInstanceSetting(categoryName, subCategoryName, settingName);
            if (multiInstanceSetting == null && createIfMissing)
            {
                var category = GetCategory(categoryName, true);
                var subCategory = GetSubCategory(category, subCategoryName, true);
                // A setting created through this path is never read-only.
                multiInstanceSetting = CreateMultiInstanceSetting(categoryName, subCategory, settingName, false);
                IsDirty = true;
            }

            if (multiInstanceSetting != null)
            {
                var newInstance =
                    multiInstanceSetting.InstanceSettings.FirstOrDefault(x => x.Name == instanceName);

                if (newInstance == null)
                {
                    if (createIfMissing)
                    {
                        CreateInstance(multiInstanceSetting, instanceName);
                        newInstance =
                            multiInstanceSetting.InstanceSettings.FirstOrDefault(x => x.Name == instanceName);
                        IsDirty = true;
                        if (newInstance == null)
                        {
                            logger.Warning("Failed to create instance: '{0}' of setting: '{1}' as it does not exist", instanceName, settingName);
                            return false;
                        }
                    }
                    else
                    {
                        logger.Warning("Failed to write to instance: '{0}' of setting: '{1}' as it does not exist",
                            instanceName, settingName);
                        return false;
                    }

                }

                // Details are matched by exact key, so keys that differ only in case are distinct.
                var oldDetail = newInstance.Details.FirstOrDefault(x => x.Key == key);

                if (oldDetail == null)
                {
                    if (createIfMissing)
                    {
                        CreateDetail(newInstance, key, value);
                        IsDirty = true;
                    }
                    else
                    {
                        logger.Warning("Failed to update the '{0}' value of setting: '{1}:{2}' as it does not exist", key, settingName, instanceName);
                        return false;
                    }
                }
                else
                {
                    if (oldDetail.Value != value)
                    {
                        oldDetail.Value = value;
                        IsDirty = true;
                    }
                }

                return true;
            }
            logger.Warning("Failed to write to setting: '{0}' as it does not exist", settingName);
            return false;
        }

        /// <summary>
        /// Updates a single-value setting, setting IsDirty only on a real change. For a missing
        /// setting it returns false unless createIfMissing is set. In that case it registers the
        /// value through the string default, so WriteValue(...,5,true) on a new name stores "5"
        /// tagged "string".
        /// </summary>
        public bool WriteValue(string categoryName, string subCategoryName, string settingName, string value,
            bool createIfMissing = false)
        {
            var setting = GetSetting(categoryName, subCategoryName, settingName);
            if (setting == null)
            {
                return createIfMissing && RegisterDefaultValue(categoryName, subCategoryName, settingName, value);
            }
            if (setting.Value != value)
            {
                setting.Value = value;
                IsDirty = true;
            }

            return true;
        }

        public bool WriteValue(string categoryName, string subCategoryName, string settingName, int value, bool createIfMissing = false)
        {
            return WriteValue(categoryName, subCategoryName, settingName, value.ToString(CultureInfo.InvariantCulture), createIfMissing: createIfMissing);
        }

        public bool WriteValue(string categoryName, string subCategoryName, string settingName, bool value, bool createIfMissing = false)
        {
            return WriteValue(categoryName, subCategoryName, settingName, value.ToString(CultureInfo.InvariantCulture), createIfMissing: createIfMissing);
        }

        public bool WriteValue(string categoryName, string subCategoryName, string settingName, double value, bool createIfMissing = false)
        {
            return WriteValue(categoryName, subCategoryName, settingName, value.ToString(CultureInfo.InvariantCulture), createIfMissing: createIfMissing);
        }

        /// <summary>
        /// Raises ConfigurationRefreshed without reloading anything, so handlers re-read the
        /// current in-memory values.
        /// </summary>
        public void TriggerReloadConfiguration()
        {
            ConfigurationRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Discards unsaved edits by reloading from the repository. Then it clears IsDirty and
        /// raises ConfigurationRefreshed, so handlers see the reloaded tree. When nothing is dirty,
        /// nothing is reloaded and no event is raised.
        /// </summary>
        public void UndoPendingChanges()
        {
            if (!IsDirty)
            {
                logger.Trace($"Undo pending configuration, but no refresh event as not {nameof(IsDirty)}.");
                return;
            }

            Load();
            IsDirty = false;
            ConfigurationRefreshed?.Invoke(this, EventArgs.Empty);

            logger.Trace("Undo pending configuration and raise ConfigurationRefreshed event.");
        }

        /// <summary>
        /// Runs the cleanup service on the freshly loaded section; its boolean result becomes
        /// IsDirty. A cleanup that changed something is saved at once, so later edits start from a
        /// clean state.
        /// </summary>
        private void CleanupConfiguration(ApplicationConfigurationSection configuration)
        {
            lock (userConfigurationLock)
            {
                IsDirty = cleanupService.Cleanup(configuration);
                if (IsDirty)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Adds the element to the section and rebuilds the whole model list so the new category
        /// becomes visible. It then returns the category through the normal lookup. Models obtained
        /// before this call belong to the replaced list.
        /// </summary>
        private ICategory CreateCategory(string categoryName)
        {
            lock (userConfigurationLock)
            {
                var newCategory = new CategoryElement
                {
                    Name = categoryName
                };

                atlasConfiguration.Categories.Add(newCategory);

                RefreshCategories();

                return GetCategory(categoryName);
            }
        }

        /// <summary>
        /// Wraps a new key/value element in a model and attaches it to the instance; callers check
        /// first that the key is absent.
        /// </summary>
        private static void CreateDetail(IInstanceSetting instance, string key, string value)
        {
            var newDetail = new DetailModel(new DetailElement
            {
                Key = key,
                Value = value,
            });

            instance.AddDetail(newDetail);
        }

        /// <summary>
        /// Each new instance starts with an empty detail collection, so WriteInstanceValue can add
        /// details to it straight away.
        /// </summary>
        private static void CreateInstance(IMultiInstanceSetting setting, string name)
        {
            var newSetting = new InstanceSettingModel(new InstanceSettingElement
            {
                Name = name,
                Details = new DetailCollection()
            });

            setting.AddInstance(newSetting);
        }

        /// <summary>
        /// After adding the setting, it is fetched again through the category lookup, so the caller
        /// receives whatever that lookup now finds under the name.
        /// </summary>
        private IMultiInstanceSetting CreateMultiInstanceSetting(string categoryName, ISubCategory subCategory,
            string settingName, bool isReadOnly = false)
        {
            var newSetting = new MultiInstanceSettingModel(new MultiInstanceSettingElement
            {
                Name = settingName,
                ReadOnly = isReadOnly
            });

            subCategory.AddMultiInstanceSetting(newSetting);

            return GetMultiInstanceSetting(categoryName, subCategory.Name, settingName);
        }

        /// <summary>
        /// The returned setting comes from the typed lookup, so it matches the requested type tag.
        /// </summary>
        private ISetting CreateSetting(ISubCategory subCategory, string settingName, string type = SettingTypeString)
        {
            var newSetting = new SettingModel(new SettingElement
            {
                Name = settingName,
                Type = type
            });

            subCategory.AddSetting(newSetting);

            return GetSetting(subCategory, settingName, type: type);
        }

        private ISubCategory CreateSubCategory(ICategory category, string subCategoryName)
        {
            var newSubCategory = new SubCategoryModel(new SubCategoryElement
            {
                Name = subCategoryName
            });

            category.AddSubCategory(newSubCategory);

            return GetSubCategory(category, subCategoryName);
        }

        /// <summary>
        /// Walks category, then sub-category, then setting by name without creating anything. A
        /// miss at any level gives null.
        /// </summary>
        private IMultiInstanceSetting GetMultiInstanceSetting(string categoryName, string subCategoryName,
            string settingName)
        {
            var category = GetCategory(categoryName);
            if (category != null)
            {
                var subCategory = GetSubCategory(category, subCategoryName);
                if (subCategory != null)
                {
                    return subCategory.MultiInstanceSettings.FirstOrDefault(x => x.Name == settingName);
                }
            }

            return null;
        }

        /// <summary>
        /// Only the cache lookup is under the lock. Creation runs afterwards in CreateCategory,
        /// which takes the lock itself.
        /// </summary>
        private ICategory GetCategory(string categoryName, bool createIfMissing = false)
        {
            ICategory category;
            lock (userConfigurationLock)
            {
                category = categories.FirstOrDefault(x => x.Name == categoryName);
            }

            if (category != null)
            {
                return category;
            }

            return createIfMissing ? CreateCategory(categoryName) : null;
        }

        /// <summary>
        /// Untyped lookup that never creates anything. It returns the first setting with the name,
        /// whatever its type tag.
        /// </summary>
        private ISetting GetSetting(string categoryName, string subCategoryName, string settingName)
        {
            ISetting setting = null;
            var category = GetCategory(categoryName);
            if (category != null)
            {
                var subCategory = GetSubCategory(category, subCategoryName);
                if (subCategory != null)
                {
                    setting = subCategory.Settings.FirstOrDefault(x => x.Name == settingName);
                }
            }

            return setting;
        }

        /// <summary>
        /// Typed lookup within one sub-category. A name that exists with a different type tag is
        /// logged and treated as missing, so RegisterDefaultValue then returns false instead of
        /// overwriting it.
        /// </summary>
        private ISetting GetSetting(ISubCategory subCategory, string settingName,
            bool createIfMissing = false, string type = SettingTypeString)
        {
            var setting = subCategory.Settings.FirstOrDefault(x => x.Name == settingName);
            if (setting == null)
            {
                return createIfMissing ? CreateSetting(subCategory, settingName, type) : null;
            }
            if (setting.Type == type)
            {
                return setting;
            }

            logger.Warning("Configuration service found a setting, but the type was not compatible:");
            logger.Warning("  {0, -25}: {1}", "Setting Name", settingName);
            logger.Warning("  {0, -25}: {1}", "Expected Setting Type", type);
            logger.Warning("  {0, -25}: {1}", "Actual Setting Type", setting.Type);
            return null;
        }

        /// <summary>
        /// Returns the first sub-category with the name. With createIfMissing, a missing one is
        /// added to the category.
        /// </summary>
        private ISubCategory GetSubCategory(ICategory category, string subCategoryName,
            bool createIfMissing = false)
        {
            var subCategory = category.SubCategories.FirstOrDefault(x => x.Name == subCategoryName);

            if (subCategory != null)
            {
                return subCategory;
            }

            return createIfMissing ? CreateSubCategory(category, subCategoryName) : null;
        }

        /// <summary>
        /// Replaces the whole in-memory state with what the repository returns. Cleanup comes
        /// before the category rebuild, so the cache reflects the cleaned section.
        /// </summary>
        private void Load()
        {
            lock (userConfigurationLock)
            {
                userConfiguration = configurationRepository.Load();
            }

            atlasConfiguration = (ApplicationConfigurationSection)userConfiguration.GetSection(UserConfigurationSection);

            CleanupConfiguration(atlasConfiguration);

            RefreshCategories();
        }

        /// <summary>
        /// Builds one CategoryModel per category element; a null section yields an empty list. If
        /// reading the elements throws ConfigurationErrorsException, the error is logged and
        /// categories keeps its previous value.
        /// </summary>
        private void RefreshCategories()
        {
            try
            {
                lock (userConfigurationLock)
                {
                    categories = atlasConfiguration
                        ?.Categories
                        .OfType<CategoryElement>()
                        .Select(category => new CategoryModel(category))
                        .Cast<ICategory>()
                        .ToList() ?? new List<ICategory>();
                }
            }
            catch (ConfigurationErrorsException ex)
            {
                logger.Error("Failed to initialize application configuration file:", ex);
            }
        }

        /// <summary>
        /// Adds the platform's built-in settings when they are absent; values already stored, even
        /// empty ones, are kept because overrideIfEmpty is false. Skipped entirely when the section
        /// could not be read.
        /// </summary>
        private void RegisterDefaultSettings()
        {
            if (atlasConfiguration is null)
            {
                return;
            }

            RegisterDefaultValue(PlatformResources.ConfigurationCategoryGeneral, PlatformResources.ConfigurationSubCategoryFunctions, PlatformResources.ConfigurationFunctionsFolderPath, string.Empty, false);
            RegisterDefaultValue(PlatformResources.ConfigurationCategoryGeneral, PlatformResources.ConfigurationSubCategoryData, PlatformResources.ConfigurationBackfillEnabled, true, false);
            RegisterDefaultValue(PlatformResources.ConfigurationCategoryGeneral, PlatformResources.ConfigurationSubCategoryPreviewFeatures, PlatformResources.ConfigurationNewVideoDisplayEnabled, false, false);
        }

        /// <summary>
        /// Shared by the typed public overloads. An existing setting found by name is kept, unless
        /// overrideIfEmpty is set and its value is null or empty. Otherwise the path is created and
        /// the value written through a type-checked lookup. Example: overrideIfEmpty true with a
        /// stored "" replaces it with the default. A stored "x" is kept and the call returns true.
        /// </summary>
        private bool RegisterDefaultValue(string categoryName, string subCategoryName, string settingName, string value, string type, bool overrideIfEmpty = false)
        {
            var setting = GetSetting(categoryName, subCategoryName, settingName);
            if (setting != null)
            {
                if (!overrideIfEmpty || !string.IsNullOrEmpty(setting.Value))
                {
                    return true;
                }
            }

            var category = GetCategory(categoryName, true);
            if (category is null)
            {
                return false;
            }

            var subCategory = GetSubCategory(category, subCategoryName, true);
            if (subCategory is null)
            {
                return false;
            }

            setting = GetSetting(subCategory, settingName, true, type);
            if (setting is null)
            {
                return false;
            }

            // The value is written and IsDirty set even when the new value equals an empty one
            // being overridden, so SaveChanges will persist it.
            setting.Value = value;

            IsDirty = true;

            return true;
        }
    }
}
