/*
 * A markup extension that returns one shared command for opening the parameter browser. The
 * command is created on the first ProvideValue and reused everywhere. The window loader is
 * resolved from the service locator only on first execution, and the command can always execute.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class ShowParameterBrowserCommandExtension : MarkupExtension
    {
        private static readonly Lazy<IWindowLoader> WindowLoader = new Lazy<IWindowLoader>(ServiceLocator.Resolve<IWindowLoader>);

        private static readonly Lazy<ICommand> ShowParameterDialogCommand = new Lazy<ICommand>(() =>
            new DelegateCommand(() => WindowLoader.Value.ShowParameterBrowser(), () => true));

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ShowParameterDialogCommand.Value;
        }
    }
}
