using RENVINIX.Atlas.Api.Presentation.ViewModels;
using System;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public interface IKeyActionService
    {
        /// <summary>
        /// Binds a command type to a key, with no modifier unless one is given.
        /// </summary>
        void RegisterCommand<TCommand>(Guid commandId, Key key, ModifierKeys modifiers = ModifierKeys.None) where TCommand : ICommand;

        /// <summary>
        /// A convenience method that registers a keyhandler for <see cref="Command.DisplayProperties"/>
        /// with a display of type <typeparamref name="TDisplay"/>.  It is equivalent to calling
        /// <code>RegisterCommand&lt;DisplayPropertiesCommand&lt;TDisplay&gt;&gt;(Command.DisplayProperties, Key.D, ModifierKeys.Alt)</code>
        /// </summary>
        /// <typeparam name="TDisplay">The target display view model type.  Specify IDisplayViewModel to reference all displays.</typeparam>
        void RegisterDisplayPropertiesKeyHandler<TDisplay>() where TDisplay : IDisplayViewModel;

        /// <summary>
        /// A convenience method that registers a keyhandler for <see cref="Command.ParameterBrowser"/>
        /// with a display of type <typeparamref name="TDisplay"/>.  It is equivalent to calling
        /// <code>RegisterCommand&lt;ParameterBrowserCommand&lt;TDisplay&gt;&gt;(Command.ParameterBrowser, Key.B, ModifierKeys.Alt)</code>
        /// </summary>
        /// <typeparam name="TDisplay">The target display view model type.  Specify IDisplayViewModel to reference all displays.</typeparam>
        void RegisterParameterBrowserKeyHandler<TDisplay>() where TDisplay : IDisplayViewModel;

        /// <summary>
        /// A convenience method that registers the common keyhandlers for the specific display view model type.
        /// Applicable keyhandlers are:
        /// <see cref="RegisterDisplayPropertiesKeyHandler"/>
        /// <see cref="RegisterParameterBrowserKeyHandler"/>
        /// </summary>
        /// <param name="displayViewModelType">The accompanying display view model.  The type must implement <see cref="IDisplayViewModel"/></param>
        void RegisterDefaultDisplayKeyHandlers(Type displayViewModelType);
    }
}
