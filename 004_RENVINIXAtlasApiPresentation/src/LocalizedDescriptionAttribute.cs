/*
 * Description attribute whose text is looked up once, at construction, by key in the resources
 * tied to the given type; a missing key gives a null description.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace RENVINIX.Atlas.Api.Presentation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key, Type resourceManagerProvider)
            : base(Localize(key, resourceManagerProvider))
        {
        }

        private static string Localize(string key, Type resourceManagerProvider)
        {
            return new ResourceManager(resourceManagerProvider).GetString(key);
        }
    }
}
