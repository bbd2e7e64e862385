/*
 * Immutable registration record for a key command whose handler returns nothing. It adds the
 * action to the command id, priority and repeat flag held by the base class.
 */
using System;
using RENVINIX.Atlas.Api.Presentation.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Input
{
	internal sealed class KeyInputCommandHandlerInfo : KeyInputCommandHandlerInfoBase, IInputCommandHandlerInfo
	{
		public KeyInputCommandHandlerInfo(Guid commandId, Action<object, KeyInputInfo> action, InputPriority priority = InputPriority.Medium, bool allowRepeat = false)
			: base(commandId, priority, allowRepeat)
		{
			Action = action;
		}

		public Action<object, KeyInputInfo> Action { get; }
	}
}
