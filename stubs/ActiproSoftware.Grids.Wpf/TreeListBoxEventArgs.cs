// Stands in for the ActiproSoftware.Windows.Controls.Grids namespace (WPF control suite, tree list part): plain stand-in.
using System;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Grids
{
    /// <summary>
    /// Raised before an item expands; setting Cancel keeps it collapsed.
    /// </summary>
    public class TreeListBoxItemExpansionEventArgs : EventArgs
    {
        public TreeListBoxItemExpansionEventArgs(object item)
        {
            this.Item = item;
        }

        public object Item { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Raised when the context menu of an item is about to open; handlers can change the menu.
    /// </summary>
    public class TreeListBoxItemMenuEventArgs : EventArgs
    {
        public TreeListBoxItemMenuEventArgs(object item, ContextMenu menu)
        {
            this.Item = item;
            this.Menu = menu;
        }

        public object Item { get; }

        public ContextMenu Menu { get; }
    }
}
