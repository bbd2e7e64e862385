/*
 * Resource-key suffixes that the name and value template selectors append to a property model's
 * name, plus the property name the description filter may hide.
 */
namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    public static class Constants
    {
        public static string PropertyNameTemplatePostfix = "PropertyNameTemplate";
        public static string MultiPropertyNameTemplatePostfix = "MultiPropertyNameTemplate";
        public static string PropertyValueTemplatePostfix = "PropertyValueTemplate";
        public static string MultiPropertyValueTemplatePostfix = "MultiPropertyValueTemplate";

        public static string VirtualParameterPropertyToExcludeDefinition = "Definition";
    }
}
