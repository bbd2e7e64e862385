using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// A simple property editor that uses a textbox to allow a person to type double or string.
    /// </summary>
    public sealed class AtlasDoubleStringPropertyEditor : PropertyEditor
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AtlasDoubleStringPropertyEditor"/> class.
        /// </summary>
        public AtlasDoubleStringPropertyEditor()
        {
            // The value template kind is set by number cast to the enum rather than by a named
            // member.
            ValueTemplateKind = (DefaultValueTemplateKind)13;
        }

        #endregion
    }
}
