/*
 * Supplies one shared command to XAML that opens the display properties through an IWindowLoader.
 * The command and the loader are both created lazily, so ServiceLocator is called only when the
 * command first executes, not when the markup is parsed.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class ShowDisplayPropertiesCommandExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ShowDisplayPropertiesCommand.Value;
        }

        private static readonly Lazy<IWindowLoader> WindowLoader = new Lazy<IWindowLoader>(ServiceLocator.Resolve<IWindowLoader>);
        private static readonly Lazy<ICommand> ShowDisplayPropertiesCommand = new Lazy<ICommand>(() => new DelegateCommand(() => WindowLoader.Value.ShowDisplayProperties()));
    }
}
