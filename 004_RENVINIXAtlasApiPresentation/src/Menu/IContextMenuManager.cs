using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation.Menu;

/// <summary>
/// Responsible for creating base level menu items for use in a context menu
/// </summary>
public interface IContextMenuManager
{
    /// <summary>
    /// Creates a menu item for use in a context menu.
    /// </summary>
    /// <param name="name">The name used on the menu item</param>
    /// <param name="isCheckable">Determines whether the menu item can be checked</param>
    /// <param name="command">The command to be used for the menu item</param>
    /// <param name="commandParameter">Command parameter to be used by the command when the menu item is clicked</param>
    /// <param name="imageSource">The image to be used as an icon for the menu item</param>
    /// <returns>The <see cref="IContextMenuItemViewModel"/></returns>
    IContextMenuItemViewModel CreateMenuItem(string name, bool isCheckable = false,
        ICommand command = null, object commandParameter = null,
        ImageSource imageSource = null);

    /// <summary>
    /// Creates a menu item for use in a context menu with a custom
    /// shortcut key (ex. F1, F2, CTRL+D, CTRL+A)
    /// </summary>
    /// <param name="name">The name used on the menu item</param>
    /// <param name="inputGestureText">The text used for the shortcut key input</param>
    /// <param name="isCheckable">Determines whether the menu item can be checked</param>
    /// <param name="command">The command to be used for the menu item</param>
    /// <param name="commandParameter">Command parameter to be used by the command when the menu item is clicked</param>
    /// <param name="imageSource">The image to be used as an icon for the menu item</param>
    /// <param name="isNameEditable">Whether or not the menu name should be editable and trigger the a pre-show event</param>
    /// <returns>The <see cref="IContextMenuItemViewModel"/></returns>
    IContextMenuItemViewModel CreateMenuItem(string name, string inputGestureText, bool isCheckable = false,
        ICommand command = null, object commandParameter = null,
        ImageSource imageSource = null, bool isNameEditable = false);

    /// <summary>
    /// Creates a separator for sectioning of the context menu.
    /// </summary>
    /// <returns>The <see cref="IContextMenuItemViewModel"/></returns>
    IContextMenuItemViewModel CreateMenuSeparator();

    /// <summary>
    /// Creates the require pasting display context menu items.
    /// This item was added as a special case, but essentially it would create a generic pasting
    /// context menu for the display panels.
    /// </summary>
    /// <returns>The list of context menu items which will allow pasting.</returns>
    IList<IContextMenuItemViewModel> GeneratePasteDisplayContextMenuItemsFromClipboard(System.Action<Model.Display> pasteDisplayAction);
}
