using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Menu;

/// <summary>
/// Represents a service for registering and unregistering MenuItems
/// </summary>
public interface IMenuRegistry
{
    /// <summary>
    /// Occurs when a new menu item is registered.
    /// </summary>
    event EventHandler<MenuItemRegisteredEventArgs> MenuItemRegistered;

    /// <summary>
    /// Calling this method will make calls to the menu registry defer menu item registration notifications to subscribed
    /// handlers until the returned IDisposable has the Dispose() method called on it.
    ///
    /// This method is recommended for use within the Activate() or other initialize methods of a plugin that will apply
    /// extensive modifications to the menu system.
    ///
    /// When relying upon this method, be sure that you honor standard .NET IDisposable using semantics.  Use a Using{}
    /// or try{}finally{} block to guarantee release of _all_ paths.
    /// </summary>
    IDisposable DeferMenuItemRegistrationNotifications();

    /// <summary>
    /// Rebuilds the registrations from the entries that are passed in.
    /// </summary>
    void RefreshRegistrations(ICollection<MenuRegistryEntry> menuRegistryEntries);

    /// <summary>
    /// Every overload keys the registration by sourceIdentifier; Unregister and Retrieve use that
    /// same id.
    /// </summary>
    IMenuRegistration Register(Guid sourceIdentifier, ICommand command,
        int index, params string[] menuPath);

    IMenuRegistration Register<TCommand>(Guid sourceIdentifier,
        int index, params string[] menuPath) where TCommand : ICommand;

    IMenuRegistration Register<TCommand>(Guid sourceIdentifier, string inputGestureText,
        int index, params string[] menuPath) where TCommand : ICommand;

    IMenuRegistration Register(Guid sourceIdentifier, ICommand command, string inputGestureText,
        bool isEnabled, bool isCheckable, int index, params string[] menuPath);

    IMenuRegistration Register<TCommand>(Guid sourceIdentifier, string inputGestureText,
        bool isEnabled, bool isCheckable, int index, params string[] menuPath) where TCommand : ICommand;

    IMenuRegistration Register(Guid sourceIdentifier, ICommand command, object commandParameter,
        int index, params string[] menuPath);

    /// <summary>
    /// The command and its parameter are both given as types.
    /// </summary>
    IMenuRegistration Register<TCommand, TCommandParameter>(Guid sourceIdentifier,
        int index, params string[] menuPath) where TCommand : ICommand;

    IMenuRegistration Register(Guid sourceIdentifier, ICommand command, object commandParameter, string inputGestureText,
        bool isEnabled, bool isCheckable, int index, params string[] menuPath);

    IEnumerable<IMenuRegistration> Retrieve(Guid sourceIdentifier);

    IEnumerable<IMenuRegistration> RetrieveAll();

    /// <summary>
    /// Returns false when nothing was registered under the id.
    /// </summary>
    bool Unregister(Guid identifier);
}
