/*
 * Supplies one shared, static command to XAML. The command closes the Window passed as its
 * parameter and can execute only when that parameter is non-null.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation.Commands;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public sealed class CloseWindowCommandExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return CloseWindowCommand;
        }

        private static readonly ICommand CloseWindowCommand = new DelegateCommand<System.Windows.Window>(w => w.Close(), w => w != null);
    }
}
