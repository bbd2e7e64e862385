// Stands in for the ActiproSoftware.Windows.Controls namespace (WPF control suite, shared part): plain stand-in.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls
{
    /// <summary>
    /// A list box that lays its items out in a row.
    /// </summary>
    public class HorizontalListBox : ListBox
    {
        static HorizontalListBox()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(HorizontalListBox), new FrameworkPropertyMetadata(template));
        }
    }
}
