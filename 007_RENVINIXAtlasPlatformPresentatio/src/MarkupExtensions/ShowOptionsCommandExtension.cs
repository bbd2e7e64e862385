/*
 * A markup extension that returns one shared command, which opens the options window at the
 * category and sub-category of a ConfigItem parameter. The command is created on the first
 * ProvideValue and reused by every markup use. The window loader is resolved on the first
 * execution, and a null parameter disables the command.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Displays;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class ShowOptionsCommandExtension : MarkupExtension
    {
        private static readonly Lazy<IWindowLoader> WindowLoader = new Lazy<IWindowLoader>(ServiceLocator.Resolve<IWindowLoader>);

        private static readonly Lazy<ICommand> ShowDisplayPropertiesCommand = new Lazy<ICommand>(() =>
            new DelegateCommand<ConfigItem>(
                configItem => WindowLoader.Value.ShowOptions(configItem.Category, configItem.SubCategory),
                configItem => configItem != null));

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ShowDisplayPropertiesCommand.Value;
        }
    }
}
