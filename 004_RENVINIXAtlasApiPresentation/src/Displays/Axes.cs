/*
 * Alignment choices for display elements; the type converter attribute lets property editors show
 * them by description.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    [TypeConverterAttribute(typeof(System.ComponentModel.EnumDescriptionTypeConverter))]
    public enum AtlasHorizontalAlignment
    {
        Left,
        Right,
        Center
    }

    [TypeConverterAttribute(typeof(System.ComponentModel.EnumDescriptionTypeConverter))]
    public enum AtlasVerticalAlignment
    {
        Top,
        Bottom,
        /// <summary>
        /// Center appears in both enums, each time with value 2.
        /// </summary>
        Center
    }
}
