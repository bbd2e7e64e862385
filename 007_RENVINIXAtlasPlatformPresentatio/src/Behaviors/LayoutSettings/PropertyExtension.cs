/*
 * Markup extension that returns one PropertyItem for the given dependency property. A null Value
 * throws InvalidOperationException when the value is provided.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors.LayoutSettings
{
    public sealed class PropertyExtension : MarkupExtension
    {
        public DependencyProperty Value { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Value == null)
            {
                throw new InvalidOperationException("DependencyProperty needs to be specified");
            }

            return new PropertyItem(Value);
        }
    }
}
