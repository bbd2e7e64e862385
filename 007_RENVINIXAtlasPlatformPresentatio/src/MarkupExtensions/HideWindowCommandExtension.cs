/*
 * Supplies a command to XAML that hides the Window given as its parameter and can execute when
 * that window is non-null. Each ProvideValue call creates a new command.
 */
using System;
using System.Windows.Markup;
using RENVINIX.Atlas.Api.Presentation.Commands;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.MarkupExtensions
{
    public class HideWindowCommandExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new DelegateCommand<System.Windows.Window>(w => w.Hide(), w => w != null);
        }
    }
}
