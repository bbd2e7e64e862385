using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Data.Filtering;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// Hides the Definition property unless the selected parameters are virtual. Every other
    /// property passes.
    /// </summary>
    public class DescriptionPrameterPropertyFilter : BooleanFilterBase
    {
        /// <summary>
        /// When overridden, returns the result of the filter on the specified value.
        /// </summary>
        /// <param name="item">The item to filter.</param>
        /// <param name="context">An object that represents the filter's context.</param>
        /// <returns>
        /// The following value if...                  | Description
        /// ---------------------------------|------------
        /// <see cref="DataFilterResult.Allow"/>    | Allows the item through the filter; the parent may still be denied access.
        /// <see cref="DataFilterResult.AllowAll"/> | Allows the item and all its children through the filter.
        /// <see cref="DataFilterResult.Deny"/>     | Denies the item from passing through the filter; the children may still be allowed.
        /// <see cref="DataFilterResult.DenyAll"/>  | Denies the item and all its children from passing through the filter.
        /// </returns>
        public override DataFilterResult Filter(object item, object context)
        {
            if (item is IAtlasPropertyModel propertyModel && propertyModel.Name == Constants.VirtualParameterPropertyToExcludeDefinition)
            {
                // A single parameter shows Definition only when it is virtual.
                if (propertyModel?.Target is IParameterPropertiesViewModel parameter)
                {
                    return parameter.IsVirtualParameter ? DataFilterResult.Allow : DataFilterResult.DenyAll;
                }

                // With several targets, one non-virtual or null entry hides Definition for the
                // whole selection.
                var parameters = (System.Collections.IEnumerable)propertyModel?.Target;
                if (parameters != null)
                {
                    if (parameters.Cast<IParameterPropertiesViewModel>().Any(t => t is null || !t.IsVirtualParameter))
                        return DataFilterResult.DenyAll;
                }
            }

            return DataFilterResult.Allow;
        }
    }
}
