/*
 * Saves and restores chosen dependency property values of an element through the configuration
 * service, keyed by category, subcategory and property name. The first time Properties is set,
 * work starts, deferred until the element has loaded. Current values are kept as defaults, saved
 * strings are converted and applied, and a change notifier per property writes each later change
 * back. Windows are then shrunk and moved to lie within the virtual screen. The configuration
 * service and logger are resolved lazily and shared by all elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Core.Diagnostics;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors.LayoutSettings
{
    public static class LayoutSettingsBehaviour
    {
        #region Public Static Members

        /// <summary>
        /// Gets the CategoryProperty.
        /// </summary>
        public static readonly DependencyProperty CategoryProperty = DependencyProperty.RegisterAttached(
            "Category",
            typeof(string),
            typeof(LayoutSettingsBehaviour),
            new PropertyMetadata("Layout"));

        public static string GetCategory(DependencyObject element)
        {
            return (string)element.GetValue(CategoryProperty);
        }

        public static void SetCategory(DependencyObject element, string value)
        {
            element.SetValue(CategoryProperty, value);
        }

        /// <summary>
        /// Gets the SubcategoryProperty.
        /// </summary>
        public static readonly DependencyProperty SubCategoryProperty = DependencyProperty.RegisterAttached(
            "SubCategory",
            typeof(string),
            typeof(LayoutSettingsBehaviour),
            new PropertyMetadata(null));

        public static string GetSubCategory(DependencyObject element)
        {
            return (string)element.GetValue(SubCategoryProperty);
        }

        public static void SetSubCategory(DependencyObject element, string value)
        {
            element.SetValue(SubCategoryProperty, value);
        }

        /// <summary>
        /// Gets the PropertiesProperty.
        /// </summary>
        public static readonly DependencyProperty PropertiesProperty = DependencyProperty.RegisterAttached(
            "Properties",
            typeof(PropertyCollection),
            typeof(LayoutSettingsBehaviour),
            new PropertyMetadata(null, OnPropertiesChanged));

        public static PropertyCollection GetProperties(DependencyObject element)
        {
            return (PropertyCollection)element.GetValue(PropertiesProperty);
        }

        public static void SetProperties(DependencyObject element, PropertyCollection value)
        {
            element.SetValue(PropertiesProperty, value);
        }

        #endregion
        #region Fields

        /// <summary>
        /// Gets the DefaultPropertiesProperty.
        /// </summary>
        private static readonly DependencyProperty DefaultPropertiesProperty = DependencyProperty.RegisterAttached(
            "DefaultProperties",
            typeof(Dictionary<string, object>),
            typeof(LayoutSettingsBehaviour),
            new PropertyMetadata(null));

        /// <summary>
        /// Per element, this holds the value each listed property had before saved settings were
        /// applied, keyed by property name.
        /// </summary>
        private static Dictionary<string, object> GetDefaultProperties(DependencyObject element)
        {
            return (Dictionary<string, object>)element.GetValue(DefaultPropertiesProperty);
        }

        private static void SetDefaultProperties(DependencyObject element, Dictionary<string, object> value)
        {
            element.SetValue(DefaultPropertiesProperty, value);
        }

        /// <summary>
        /// Gets the PropertyChangeNotifiersProperty.
        /// </summary>
        private static readonly DependencyProperty PropertyChangeNotifiersProperty = DependencyProperty.RegisterAttached(
            "PropertyChangeNotifiers",
            typeof(IList<PropertyChangeNotifier>),
            typeof(LayoutSettingsBehaviour),
            new PropertyMetadata(null));

        /// <summary>
        /// Both services are resolved from the service locator on first use rather than at type
        /// initialisation, and those same instances then serve every element.
        /// </summary>
        private static readonly Lazy<IConfigurationService> ConfigurationService =
            new Lazy<IConfigurationService>(ServiceLocator.Resolve<IConfigurationService>);

        private static readonly Lazy<ILogger> Logger = new Lazy<ILogger>(() => ServiceLocator.Resolve<ILogger>(new Parameter<string>("LayoutSettingsBehaviour")));

        /// <summary>
        /// Storing the notifier list on the element keeps the notifiers reachable for as long as
        /// the element holds that value.
        /// </summary>
        private static IList<PropertyChangeNotifier> GetPropertyChangeNotifiers(DependencyObject element)
        {
            return (IList<PropertyChangeNotifier>)element.GetValue(PropertyChangeNotifiersProperty);
        }

        private static void SetPropertyChangeNotifiers(DependencyObject element, IList<PropertyChangeNotifier> value)
        {
            element.SetValue(PropertyChangeNotifiersProperty, value);
        }

        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            var oldValue = e.OldValue as PropertyCollection;
            var newValue = e.NewValue as PropertyCollection;

            // Only the first assignment, from null to a collection, starts loading. Replacing one
            // collection with another, or clearing it, does nothing here.
            if (oldValue == null && newValue != null)
            {
                // An object that is not a FrameworkElement has no Loaded event, so it is handled
                // at once, as is an element that has already loaded.
                if (element == null || element.IsLoaded)
                {
                    Loaded(d, EventArgs.Empty);
                }
                else
                {
                    element.Loaded += Loaded;
                }
            }
        }

        private static void Loaded(object sender, EventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // The handler detaches itself, so a later Loaded on the same element does not read
                // settings and add notifiers a second time.
                element.Loaded -= Loaded;
            }
            DependencyObject target = (DependencyObject)sender;
            string category = GetCategory(target);
            string subCategory = GetSubCategory(target);
            PropertyCollection properties = GetProperties(target);
            // We will take changes to properties and register them to the settings service.
            List<PropertyChangeNotifier> notifiers = new List<PropertyChangeNotifier>();
            SetPropertyChangeNotifiers(target, notifiers);

            // We will cache the default values so we could provide a "Restore Defaults" behaviour.
            var defaults = new Dictionary<string, object>();
            SetDefaultProperties(target, defaults);

            foreach (PropertyItem item in properties)
            {
                var property = item.Property;

                // The value is captured before any saved value is applied, so defaults hold what
                // XAML or code set. Add throws if one property appears twice in the collection.
                object currentValue = target.GetValue(property);
                defaults.Add(property.Name, currentValue);
                // Load from the settings service
                string value;
                // A missing or empty saved string leaves the current value in place. Otherwise,
                // the property type's converter parses it: for example, "640" becomes 640.0 for a
                // double Width.
                if (ConfigurationService.Value.TryGetStringValue(category, subCategory, property.Name, out value))
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Parsing here and formatting on save both use the current culture. A
                        // string the converter cannot parse throws from this method.
                        object typedValue = TypeDescriptor.GetConverter(item.Property.PropertyType).ConvertFrom(value);
                        target.SetValue(item.Property, typedValue);
                    }
                }

                // The handler is attached after construction, so the first value the notifier
                // takes when its binding is set is not written back. Only later changes are
                // written.
                var notifier = new PropertyChangeNotifier(target, property);
                notifiers.Add(notifier);

                notifier.ValueChanged += delegate
                {
                    // Category and subcategory are read again at save time, so changing them later
                    // changes where values are written.
                    string savecategory = GetCategory(target);
                    string savesubCategory = GetSubCategory(target);
                    object val = target.GetValue(property);
                    string stringValue = TypeDescriptor.GetConverter(property.PropertyType).ConvertToString(val);
                    ConfigurationService.Value.WriteValue(savecategory, savesubCategory, property.Name, stringValue, true);
                };
            }

            // Windows are checked after saved size and position have been applied, so restored
            // values that no longer fit the screens are corrected.
            var window = target as Window;
            if (window != null)
            {
                window.SizeToFitScreen(SystemParameters.VirtualScreenHeight, window.Top, FrameworkElement.HeightProperty);
                window.SizeToFitScreen(SystemParameters.VirtualScreenWidth, window.Left, FrameworkElement.WidthProperty);
                window.MoveIntoView();
            }
        }

        /// <summary>
        /// Shrinks one axis when position plus size passes max. For example, Top 500 and Height 800
        /// against max 1080 gives 1300, so Height becomes 580. If the position itself already lies
        /// past max, the size is set to 100.
        /// </summary>
        private static void SizeToFitScreen(this Window window, double max, double actualPosition, DependencyProperty actualSizeProperty)
        {
            double actualSize = (double)window.GetValue(actualSizeProperty);
            if (actualPosition + actualSize > max)
            {
                Logger.Value.Information("Resizing window: {0} {1} from {2} to {3} as it exceeded the screen dimensions.", window.Title, actualSizeProperty.Name, actualSize.ToString(CultureInfo.InvariantCulture), max.ToString(CultureInfo.InvariantCulture));
                double newHeight = max - actualPosition;
                Logger.Value.Information($"ActualSize : {actualSize}, ActualPosition : {actualPosition}, Max: {max}, Property: {actualSizeProperty.Name}, Set to: {newHeight}");
                if (newHeight < 0)
                {
                    //If windows' top is beyond the max height, it's setting a negative value..So set it to a default of 100. This will never happen ideally..
                    newHeight = 100;
                }
                window.SetValue(actualSizeProperty, newHeight);
            }
        }
        /// <summary>
        /// Runs after both size checks. It pulls a window whose top or left lies outside the
        /// virtual screen back in, then shifts one whose middle passes the bottom or right edge.
        /// </summary>
        private static void MoveIntoView(this Window window)
        {
            // The limits subtract the size of the virtual screen's offset. With VirtualScreenLeft
            // at -1920 and a width of 3840, maxWidth is 1920, so any Left above 1910 becomes 0.
            double maxWidth = SystemParameters.VirtualScreenWidth - Math.Abs(SystemParameters.VirtualScreenLeft);
            double maxHeight = SystemParameters.VirtualScreenHeight - Math.Abs(SystemParameters.VirtualScreenTop);
            if (window.Top < SystemParameters.VirtualScreenTop)
            {
                window.Top = SystemParameters.VirtualScreenTop;
            } else if (window.Top > (maxHeight - 10)) {
                //If top is moved beyond the maxHeight, reset it to 0.
                window.Top = 0 ;
            }

            if (window.Left < SystemParameters.VirtualScreenLeft)
            {
                window.Left = SystemParameters.VirtualScreenLeft;
            }else if (window.Left > (maxWidth - 10))
            {
                //If left is moved beyond the maxwidth, reset it to 0.
                window.Left = 0;
            }

            // These checks use the virtual screen's height and width without adding its top or
            // left. A 600-high window at Top 900 on a 1080-high screen has its middle at 1200, so
            // Top becomes 480.
            if (window.Top + (window.Height / 2) > SystemParameters.VirtualScreenHeight)
            {
                window.Top = SystemParameters.VirtualScreenHeight - window.Height;
            }

            if (window.Left + (window.Width / 2) > SystemParameters.VirtualScreenWidth)
            {
                window.Left = SystemParameters.VirtualScreenWidth - window.Width;
            }
        }

        #endregion
    }
}
