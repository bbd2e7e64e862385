/*
 * Holds the fields common to both key handler registration records. They are the command id, input
 * priority and whether key repeats are allowed, all set once in the constructor.
 */
using System;
using RENVINIX.Atlas.Api.Presentation.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Input
{
	internal class KeyInputCommandHandlerInfoBase
	{
		public KeyInputCommandHandlerInfoBase(Guid commandId, InputPriority priority, bool allowRepeat)
		{
			CommandId = commandId;
			Priority = priority;
			AllowRepeat = allowRepeat;
		}

		public bool AllowRepeat { get; }
		public Guid CommandId { get; }

		public InputPriority Priority { get; }
	}
}
