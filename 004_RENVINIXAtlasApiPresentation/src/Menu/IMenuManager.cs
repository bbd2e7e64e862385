using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Api.Presentation.Menu
{
    /// <summary>
    /// Represents a service for managing and retrieving menu items.  Plug-ins should
    /// reference <see cref="IMenuRegistry"/> to register menu apply additional update items.
    /// </summary>
    /// <remarks>
    /// This service monitors all of the menu registrations with the menu registry and then creates
    /// a set of root menu items which can be bound to WPF Toolbar controls at runtime.
    /// </remarks>
    public interface IMenuManager : IDisposable
    {
        /// <summary>
        /// Triggered when the menu is modified.
        /// </summary>
        event EventHandler MenuUpdated;

        /// <summary>
        /// Gets the root menu items built from menu registrations.
        /// </summary>
        ObservableCollection<IMenuItemViewModel> MenuItems { get; }

        /// <summary>
        /// Returns a <see cref="MenuItem"/> based on the specified Path (as an array of strings)
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The menu item, or NULL if not found.</returns>
        IMenuItemViewModel FindMenuItemFromPath(params string[] path);

        /// <summary>
        /// Refreshes the contents of the Menu.  This will result in menu items
        /// modifications being applied.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Set the IsCheckable property for a menu item at the specified path.
        /// </summary>
        /// <param name="value">The new value of the property.</param>
        /// <param name="path">The path that identifies the menu item.</param>
        void SetIsCheckable(bool value, params string[] path);

        /// <summary>
        /// Set the IsChecked property for a menu item at the specified path.
        /// </summary>
        /// <param name="value">The new value of the property.</param>
        /// <param name="path">The path that identifies the menu item.</param>
        void SetIsChecked(bool value, params string[] path);

        /// <summary>
        /// Set the IsEnabled property for a menu item at the specified path.
        /// </summary>
        /// <param name="value">The new value of the property.</param>
        /// <param name="path">The path that identifies the menu item.</param>
        void SetIsEnabled(bool value, params string[] path);

        /// <summary>
        /// Set the IsSeparator property for a menu item at the specified path.
        /// </summary>
        /// <param name="value">The new value of the property.</param>
        /// <param name="path">The path that identifies the menu item.</param>
        void SetIsSeparator(bool value, params string[] path);
    }
}
