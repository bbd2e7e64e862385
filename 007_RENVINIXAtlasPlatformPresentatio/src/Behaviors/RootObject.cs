/*
 * Markup extension that returns the root object of the XAML being loaded, taken from
 * IRootObjectProvider; it gives null when the service provider offers no such service.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors
{
    [MarkupExtensionReturnType(typeof(ContentControl))]

    public class RootObject : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ((IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider)))?.RootObject;
        }
    }
}
