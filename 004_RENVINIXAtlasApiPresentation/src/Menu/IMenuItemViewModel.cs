using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Menu
{
    /// <summary>
    /// Represents a menu item to be displayed in a Menu or ContextMenu. Can contain sub menu items
    /// (ex. File -> Open, is the 'subitem' under the 'File' menu).
    /// </summary>
    /// <remarks>
    /// Note that the Atlas Client program will need to remove any and all menu items
    /// which this plug-in has registered before the plug-in exits.
    /// </remarks>
    public interface IMenuItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Triggered when the sub menu opens.
        /// </summary>
        event EventHandler SubMenuOpened;

        /// <summary>
        /// Gets the command which should be invoked on this menu item (optional).
        /// </summary>
        ICommand Command { get; }

        /// <summary>
        /// Gets the parameter object which is associated with the required command that will be executed.
        /// </summary>
        object CommandParameter { get; set; }

        /// <summary>
        /// Gets the icon which the menu entry should display.
        /// </summary>
        Uri Icon { get; set; }

        /// <summary>
        /// Gets the relative placement within the menu that the item should be placed.
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// Gets the text to be shown next to the menu item and represent its keyboard shortcut.
        /// </summary>
        string InputGestureText { get; set; }

        /// <summary>
        /// Gets whether the menu item allows for third stage selection, like a CheckMenuItem which supports three check states.
        /// </summary>
        bool IsCheckable { get; set; }

        /// <summary>
        /// Gets whether the menu item has been checked.  If the item supports "Indeterminate" selection (value==null) then you
        /// must ensure that <see cref="IsCheckable"/> is set appropriately.
        /// </summary>
        bool IsChecked { get; set; }

        /// <summary>
        /// Gets whether the item is currently able to receive input.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets whether the menu item is a visual separator.
        /// </summary>
        bool IsSeparator { get; set; }

        /// <summary>
        /// Gets a collection of sub menu items.
        /// </summary>
        IEnumerable<IMenuItemViewModel> MenuItems { get; }

        /// <summary>
        /// Gets the text the menu item should display.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the originating source identifier which maps to a <see cref="IMenuRegistration"/>.
        /// </summary>
        Guid SourceIdentifier { get; }

        /// <summary>
        /// Adds the specified sub menu item to the list of items displayed on the menu item.
        /// </summary>
        /// <param name="subMenu">The sub menu.</param>
        void AddSubMenu(IMenuItemViewModel subMenu);

        /// <summary>
        /// Adds the specified sub menu items to the list of items displayed on the menu item
        /// </summary>
        /// <param name="subMenus">The sub menu.</param>
        void AddSubMenus(IEnumerable<IMenuItemViewModel> subMenus);

        /// <summary>
        /// Removes all sub menu items.
        /// </summary>
        void ClearSubMenus();

        /// <summary>
        /// A WPF Visibility value, not a bool, despite the Is prefix.
        /// </summary>
        Visibility IsVisible { get; set; }
    }
}
