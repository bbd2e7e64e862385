/*
 * A markup extension that returns one shared command for showing parameter properties. The command
 * is created on the first ProvideValue and reused by every markup use. The window loader is
 * resolved from the service locator only when the command first executes.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class ShowParameterPropertiesCommandExtension : MarkupExtension
    {
        private static readonly Lazy<IWindowLoader> WindowLoader = new Lazy<IWindowLoader>(ServiceLocator.Resolve<IWindowLoader>);

        private static readonly Lazy<ICommand> ShowDisplayPropertiesCommand = new Lazy<ICommand>(() =>
            new DelegateCommand(() => WindowLoader.Value.ShowParameterProperties()));

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ShowDisplayPropertiesCommand.Value;
        }
    }
}
