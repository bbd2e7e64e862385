/*
 * Holds a command's identifier, description and default gestures. The gestures are copied into a
 * new list, so later changes to the caller's sequence don't show, and a null sequence gives an
 * empty list, so DefaultGestures is never null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public abstract class KeyInputCommandInfoBase : IKeyInputCommandInfo
    {
        protected KeyInputCommandInfoBase(Guid commandId, string description, IEnumerable<IInputGesture> defaultGestures)
        {
            this.CommandId = commandId;
            this.Description = description;
            this.DefaultGestures = defaultGestures?.ToList() ?? new List<IInputGesture>();
        }

        public Guid CommandId { get; }

        public string Description { get; }

        public IList<IInputGesture> DefaultGestures { get; }
    }
}
