/*
 * Wraps the base-selected item style in a sealed derived style whose only setter shows or
 * collapses the item according to the Atlas model's IsVisible flag.
 */
using ActiproSoftware.Windows.Controls.Grids;
using RENVINIX.Atlas.Api.Presentation.Displays;
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// A <see cref="PropertyGridItemStyleSelector"/> that styles items based on their type, adds handling for visibility tpo the default logic.
    /// </summary>
    public class AtlasPropertyGridItemStyleSelector : PropertyGridItemStyleSelector
    {
        /// <inheritdoc />
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Items that are not Atlas models, or that get no base style, keep the base result
            // unchanged.
            var defaultStyle = base.SelectStyle(item, container);
            if (defaultStyle != null && item is IAtlasPropertyModel model)
            {
                var style = new Style
                {
                    BasedOn = defaultStyle,
                    TargetType = typeof(PropertyGridItem)
                };
                // IsVisible is read once here, so a later change shows only when the style is
                // selected again.
                style.Setters.Add(new Setter(PropertyGridItem.VisibilityProperty, model.IsVisible ? Visibility.Visible : Visibility.Collapsed));
                style.Seal();
                defaultStyle = style;
            }

            return defaultStyle;
        }
    }
}
