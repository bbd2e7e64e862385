using System.ComponentModel;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Api.Presentation.Menu
{
    /// <summary>
    /// Represents a menu item to be displayed in a ContextMenu. Can contain sub menu items
    /// (ex. File -> Open, is the 'subitem' under the 'File' menu).
    /// </summary>
    /// <remarks>
    /// Note that the Atlas Client program will need to remove any and all menu items
    /// which this plug-in has registered before the plug-in exits.
    /// </remarks>
    public interface IContextMenuItemViewModel : IMenuItemViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the icon image source.
        /// </summary>
        Image Icon { get; set; }
    }
}
