using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;

namespace RENVINIX.Atlas.Api.Presentation.Menu;

/// <summary>
/// Represents an unmodifiable, but queryable registration of a MenuItem
/// </summary>
public interface IMenuRegistration
{
    /// <summary>
    /// The command which should be invoked on this menu item (optional).
    /// </summary>
    ICommand Command { get; }

    /// <summary>
    /// The relative placement within the menu that the item should be placed.
    /// </summary>
    int Index { get; }

    /// <summary>
    /// The text to be shown next to the menu item and represent its keyboard shortcut.
    /// </summary>
    string InputGestureText { get; }

    /// <summary>
    /// Gets whether the menu item allows for third stage selection, like a CheckMenuItem which
    /// supports three check states.
    /// </summary>
    bool IsCheckable { get; }

    /// <summary>
    /// Gets or sets whether the menu item is able to receive mouse events.
    /// </summary>
    bool IsEnabled { get; set; }

    /// <summary>
    /// The series of menu item names designating the menu item, relative to other menu items.
    /// For example: File, Open, Zip File.
    /// </summary>
    string[] Path { get; }

    /// <summary>
    /// Gets the originating source identifier for the menu item registration.
    /// </summary>
    Guid SourceIdentifer { get; }

    /// <summary>
    /// The Comand Parameter which should be stored for this menu item (optional).
    /// </summary>
    object CommandParameter { get; }
}
