using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.TreeListViewControls
{
    /// <summary>
    /// expander that points to the row.
    /// </summary>
    public sealed class RowExpander : Control
    {
        /// <summary>
        /// Initializes static members of the <see cref="RowExpander"/> class.
        /// </summary>
        static RowExpander()
        {
            // Makes the control look up a default style keyed on RowExpander instead of Control's
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander), new FrameworkPropertyMetadata(typeof(RowExpander)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RowExpander"/> class.
        /// </summary>
        public RowExpander()
        {
        }
    }
}
