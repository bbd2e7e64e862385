using System;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    /// <summary>
    /// Handlers are registered per view model id, and the same id is used to remove them.
    /// </summary>
    public interface IInputCommandService
    {
        void RegisterCommand(IInputCommandInfo inputCommandInfo);

        /// <summary>
        /// Adds a command handler for the view model; UnregisterHandlers removes all of them
        /// together.
        /// </summary>
        void RegisterHandler(Guid viewModelId, IInputCommandHandlerInfo inputCommandHandler);

        /// <summary>
        /// Use this method to register a handler that requires feedback.  Should return true
        /// if the event was handled, false otherwise.
        /// </summary>
        void RegisterHandler(Guid viewModelId,
            IInputCommandHandlerWithFeedbackInfo inputCommandHandlerWithFeedback);

        /// <summary>
        /// Registers one preview key action per view model, removed by UnregisterPreviewKeyHandler.
        /// </summary>
        void RegisterPreviewKeyHandler(Guid viewModelId, Action<object, KeyInputInfo> previewAction);

        /// <summary>
        /// Can change the modifiers in place through ref as well as return a translated key.
        /// </summary>
        Key TranslateKey(Key key, ref ModifierKeys modifiers);

        void UnregisterHandlers(Guid viewModelId);

        void UnregisterPreviewKeyHandler(Guid viewModelId);
    }
}
