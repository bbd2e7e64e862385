/*
 * Supplies one shared command to XAML that disposes the DataContext of the FrameworkElement passed
 * as its parameter. If the element is null, or its DataContext isn't IDisposable, TryDispose
 * receives null.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation.Commands;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class DisposeDataContextCommandExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return DisposeDataContextCommand;
        }

        private static readonly ICommand DisposeDataContextCommand = new DelegateCommand<FrameworkElement>(element => (element?.DataContext as IDisposable).TryDispose());
    }
}
