/*
 * Shares one loaded ResourceDictionary per source URI through the static SharedDictionaries map.
 * The first instance given a URI loads it and registers itself. Later instances with the same URI
 * merge that first instance instead of loading again. In design mode a load failure is swallowed,
 * the instance is still registered, and the getter reports base.Source; otherwise the failure is
 * rethrown before registration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        public static Dictionary<Uri, ResourceDictionary> SharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        private Uri sourceUri;
        public new Uri Source
        {
            get
            {
                return IsInDesignMode ? base.Source : sourceUri;
            }
            set
            {
                sourceUri = value;
                if (!SharedDictionaries.ContainsKey(value))
                {
                    try
                    {
                        base.Source = value;
                    }
                    catch (Exception)
                    {
                        if (!IsInDesignMode)
                        {
                            throw;
                        }
                    }
                    SharedDictionaries.Add(value, this);
                }
                else
                {
                    MergedDictionaries.Add(SharedDictionaries[value]);
                }
            }
        }

        /// <summary>
        /// Reads the default value of the IsInDesignMode property metadata for DependencyObject
        /// rather than querying a particular element.
        /// </summary>
        private static bool IsInDesignMode
        {
            get
            {
                DependencyPropertyDescriptor prop = DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject));

                return (bool)prop.Metadata.DefaultValue;
            }
        }
    }

}
