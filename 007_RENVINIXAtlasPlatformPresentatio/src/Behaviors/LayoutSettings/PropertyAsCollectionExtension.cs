/*
 * Markup extension that wraps a single dependency property in a PropertyCollection. This lets one
 * property be given where the Properties attached property expects a collection.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors.LayoutSettings
{
    public sealed class PropertyAsCollectionExtension : MarkupExtension
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Property.
        /// </summary>
        public DependencyProperty Value { get; set; }

        #endregion

        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing Value throws when XAML asks for the value.
            if (Value == null)
            {
                throw new InvalidOperationException("DependencyProperty needs to be specified");
            }

            return new PropertyCollection { new PropertyItem(Value) };
        }

        #endregion
    }
}
