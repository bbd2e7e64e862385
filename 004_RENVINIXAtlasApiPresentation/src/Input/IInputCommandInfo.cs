/*
 * Describes a command by its id along with its default list of input gestures.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public interface IInputCommandInfo
    {
        Guid CommandId { get; }

        IList<IInputGesture> DefaultGestures { get; }
    }
}
