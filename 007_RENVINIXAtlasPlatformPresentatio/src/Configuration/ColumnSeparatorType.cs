/*
 * Lists four column separator choices; each carries a Description attribute, and the enum names a
 * type converter.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ColumnSeparatorType
    {
        [Description("Tab")]
        Tab,
        [Description("Space")]
        Space,
        [Description("Comma")]
        Comma,
        [Description("Semicolon")]
        Semicolon
    }
}
