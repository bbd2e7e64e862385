/*
 * A markup extension that builds a new ConfigItem from its Category and SubCategory, the parameter
 * type the options command expects. Either value may be null.
 */
using System;
using System.Windows.Markup;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class ShowOptionsCommandParameterExtension : MarkupExtension
    {
        public string Category { get; set; }
        public string SubCategory { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new ConfigItem(Category, SubCategory);
        }
    }
}
