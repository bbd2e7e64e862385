using System;

namespace RENVINIX.Atlas.Api.Presentation.Input;

/// <summary>
/// Input state tied to a command and a view model.
/// </summary>
public interface IInputInfo
{
    /// <summary>
    /// Gets the CommandId.
    /// </summary>
    Guid CommandId { get; set; }

    /// <summary>
    /// Gets whether the input is suppressed.
    /// </summary>
    bool IsSuppressed { get; set; }

    /// <summary>
    /// Gets the ViewModelId.
    /// </summary>
    Guid ViewModelId { get; }
}
