using System;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    /// <summary>
    /// A handler without feedback: the action runs and reports no result.
    /// </summary>
    public interface IInputCommandHandlerInfo : IInputCommandHandlerInfoBase
    {
        /// <summary>
        /// Receives the sender and the key input info.
        /// </summary>
        Action<object, KeyInputInfo> Action { get; }
    }

    public interface IInputCommandHandlerInfoBase
    {
        /// <summary>
        /// Gets a value indicating whether the keypress is considered repeatable.
        /// </summary>
        bool AllowRepeat { get; }

        /// <summary>
        /// Gets the command id for this input command handler.
        /// </summary>
        Guid CommandId { get; }

        /// <summary>
        /// Gets the input processing priority.
        /// </summary>
        InputPriority Priority { get; }
    }
}
