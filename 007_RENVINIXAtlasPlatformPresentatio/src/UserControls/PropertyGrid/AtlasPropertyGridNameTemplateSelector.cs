using ActiproSoftware.Windows.Controls.Grids;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid.Models;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// A <see cref="PropertyGridNameTemplateSelector"/> that checks for custom Name data templates.
    /// </summary>
    public sealed class AtlasPropertyGridNameTemplateSelector : PropertyGridNameTemplateSelector
    {
        /// <summary>
        /// Returns a named data template defined in the application resources for a given data item.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>The template to use to display the content.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The resource key is the model name plus a postfix. For example, "Scale" becomes
            // "ScalePropertyNameTemplate".
            DataTemplate dataTemplate = null;
            if (item is AtlasPropertyModel atlasPropertyModel)
            {
                var templateName = atlasPropertyModel.Name + RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid.Constants.PropertyNameTemplatePostfix;
                dataTemplate = Application.Current.TryFindResource(templateName) as DataTemplate;
            }
            // A merged model uses the Multi postfix. When neither lookup finds a template, the
            // base selector decides.
            if (item is AtlasPropertyModelMerged atlasPropertyModelMerged)
            {
                var templateName = atlasPropertyModelMerged.Name + RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid.Constants.MultiPropertyNameTemplatePostfix;
                dataTemplate = Application.Current.TryFindResource(templateName) as DataTemplate;
            }
            return dataTemplate ?? base.SelectTemplate(item, container);
        }
    }
}
