/*
 * Holds an immutable pair of category and subcategory strings, set once by the constructor and
 * read through private-set properties.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    internal sealed class ConfigItem
    {
        public ConfigItem(string category, string subCategory)
        {
            Category = category;
            SubCategory = subCategory;
        }

        public string Category { get; private set; }

        public string SubCategory { get; private set; }
    }
}
