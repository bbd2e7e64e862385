using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
using ActiproSoftware.Windows.Media;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Converters;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid.Models;
using System.Linq;
using System.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// A <see cref="PropertyGridValueTemplateSelector"/> that checks for custom Value data templates as well as other default value template.
    /// </summary>
    public sealed class AtlasPropertyGridValueTemplateSelector : PropertyGridValueTemplateSelector
    {
        /// <summary>
        /// Returns a custom data template defined in the application resources for a given data item.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>The template to use to display the content.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A template named after the property takes precedence over every type-based choice.
            var model = item as IPropertyModel;

            DataTemplate dataTemplate = null;
            if(item is AtlasPropertyModel atlasPropertyModel)
            {
                var templateName = atlasPropertyModel.Name + RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid.Constants.PropertyValueTemplatePostfix;
                dataTemplate = Application.Current.TryFindResource(templateName) as DataTemplate;
            }
            if (item is AtlasPropertyModelMerged atlasPropertyModelMerged)
            {
                var templateName = atlasPropertyModelMerged.Name + RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid.Constants.MultiPropertyValueTemplatePostfix;
                dataTemplate = Application.Current.TryFindResource(templateName) as DataTemplate;
            }

            if (dataTemplate != null)
                return dataTemplate;

            // A double that uses TextConversionConverter and has at least one standard value is
            // shown as a combo box. Every other case falls back to the base selector.
            if (model != null && model.ValueType == typeof(double) && model.Converter is TextConversionConverter)
            {
                var grid = (ActiproSoftware.Windows.Controls.Grids.PropertyGrid)container.GetAncestor(typeof(ActiproSoftware.Windows.Controls.Grids.PropertyGrid));
                if (model.StandardValues?.Cast<object>().Count() > 0)
                {
                    return GetDefaultTemplate(grid, DefaultValueTemplateKind.Combo);
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
