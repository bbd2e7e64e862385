/*
 * Supplies one shared command to XAML that moves keyboard focus to the UIElement passed as its
 * parameter. It can execute only for a non-null, focusable element that doesn't already have
 * focus.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation.Commands;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class FocusCommandExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return FocusCommand;
        }

        private static readonly ICommand FocusCommand = new DelegateCommand<UIElement>(element => element.Focus(), element => element != null && element.Focusable && element.IsFocused == false);
    }
}
