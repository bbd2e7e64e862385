/*
 * Display name attribute for classes, methods, properties and events whose text is looked up once,
 * at construction, by key in the resources tied to the given type; a missing key gives null.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Automation;

namespace RENVINIX.Atlas.Api.Presentation
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string key, Type resourceManagerProvider)
            : base(Localize(key, resourceManagerProvider))
        {
        }

        private static string Localize(string key, Type resourceManagerProvider)
        {
            return new ResourceManager(resourceManagerProvider).GetString(key);
        }
    }
}
