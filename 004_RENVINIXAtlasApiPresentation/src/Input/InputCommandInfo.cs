/*
 * A concrete key input command; all its state lives in the base, which copies the default
 * gestures.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public class InputCommandInfo : KeyInputCommandInfoBase
    {
        public InputCommandInfo(Guid commandId, string description, params IInputGesture[] defaultGestures)
            : base(commandId, description, defaultGestures)
        {
        }
    }
}
