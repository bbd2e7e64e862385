/*
 * Returns the print template for a printable view model in print mode and the standard template
 * when it is not in print mode. Any item that is not a printable display view model gets null.
 */
using System.Windows;
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.TemplateSelectors
{
	public class PrintableDisplayTemplateSelector : DataTemplateSelector
	{
		public DataTemplate PrintTemplate { get; set; }
		public DataTemplate StandardTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(item is IPrintableDisplayViewModel printableDisplay))
			{
				return null;
			}

			if (!printableDisplay.IsInPrintMode)
			{
				return StandardTemplate;
			}

			return PrintTemplate;
		}
	}
}
