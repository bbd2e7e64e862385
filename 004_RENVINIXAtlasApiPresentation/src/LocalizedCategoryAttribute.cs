/*
 * Category attribute whose name is looked up lazily by key in the resources tied to the given
 * type; if the key is missing, the key itself stays as the category.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace RENVINIX.Atlas.Api.Presentation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly Type resourceManagerProvider;

        public LocalizedCategoryAttribute(string key, Type resourceManagerProvider) : base(key)
        {
            this.resourceManagerProvider = resourceManagerProvider;
        }
        protected override string GetLocalizedString(string key)
        {
            var rm = new ResourceManager(resourceManagerProvider);
            return rm.GetString(key);
        }
    }
}
