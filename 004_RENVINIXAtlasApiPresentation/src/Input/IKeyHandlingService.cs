using System;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    /// <summary>
    /// Represents a service which provides key handling event notification.
    /// </summary>
    public interface IKeyHandlingService : IDisposable
    {
        /// <summary>
        /// Triggered when a key is being handled. Executed before other standard processing.
        /// </summary>
        event EventHandler<KeyInputInfo> PreviewKeyHandler;

        /// <summary>
        /// Registers a key input handler.
        /// </summary>
        /// <param name="commandId">The command identifier.</param>
        /// <param name="handler">The handler.</param>
        /// <param name="allowRepeating">if set to <c>true</c> allow repeated attempts on this input key (held down).</param>
        void RegisterKeyInputHandler(Guid commandId, Action<object, KeyInputInfo> handler, bool allowRepeating = false);

        /// <summary>
        /// Instead of using the <see cref="RegisterKeyInputHandler"/> functionality - which allows a handler to
        /// be bound to a commandId which can be triggered from anywhere by KeyAction - this functiom allows an input
        /// handler to be configured which is specific to a single panel.  Instead of binding to the command, it binds to
        /// a single displayId for a single instance tracked by this service.  This allows an efficient mechanism for binding
        /// single-display-specific behavior to the same commands and configuration settings that might also be applied against
        /// any other displays, and/or all displays.  The same display view model is used, but each instance of the service can
        /// be perform unique operations in the scope of the same viewModel instance that other commands might also be performed
        /// on.
        ///
        /// This method also hws an option to indicate whether key events should be processed in the case where the
        /// key is held down, or a maximum of one response will be emitted on key-down.
        /// </summary>
        void RegisterSingleDisplayKeyInputHandler(Guid commandId, Func<object, KeyInputInfo, bool> handler, bool allowRepeating = false);
    }
}
