using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// property editor for atlas color properties.
    /// </summary>
    public sealed class AtlasColorPropertyEditor : PropertyEditor
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AtlasColorPropertyEditor" /> class.
        /// </summary>
        public AtlasColorPropertyEditor()
        {
            // The value cell uses the template found under this resource key, which must exist in
            // reachable resources.
            ValueTemplateKey = "AtlasColorPropertyEditorKey";
        }

        #endregion
    }
}
