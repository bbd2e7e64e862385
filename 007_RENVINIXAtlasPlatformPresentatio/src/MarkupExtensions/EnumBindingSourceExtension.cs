/*
 * Lets XAML list an enum's values. ProvideValue returns Enum.GetValues(Type), so Type, set through
 * the constructor or the property, must be an enum type by then.
 */
using System;
using System.Windows.Markup;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class EnumBindingSourceExtension : MarkupExtension
    {
        public EnumBindingSourceExtension()
        {
        }

        public EnumBindingSourceExtension(Type type)
        {
            Type = type;
        }

        public Type Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(Type);
        }
    }
}
