/*
 * Uses the bound item itself as a key into application resources. A null item or a missing key
 * gives null.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.TemplateSelectors
{
	public class ResourceTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item == null)
			{
				return null;
			}

			return (DataTemplate)Application.Current.TryFindResource(item);
		}
	}
}
