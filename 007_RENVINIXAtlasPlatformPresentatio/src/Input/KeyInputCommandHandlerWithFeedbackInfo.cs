/*
 * Immutable registration record for a key command whose handler returns a bool. It differs from
 * KeyInputCommandHandlerInfo only in that handler type. Priority defaults to Medium and repeat to
 * false.
 */
using System;
using RENVINIX.Atlas.Api.Presentation.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Input
{
	internal sealed class KeyInputCommandHandlerWithFeedbackInfo : KeyInputCommandHandlerInfoBase, IInputCommandHandlerWithFeedbackInfo
	{
		public KeyInputCommandHandlerWithFeedbackInfo(Guid commandId, Func<object, KeyInputInfo, bool> handle, InputPriority priority = InputPriority.Medium, bool allowRepeat = false)
			: base(commandId, priority, allowRepeat)
		{
			Handle = handle;
		}

		public Func<object, KeyInputInfo, bool> Handle { get; }
	}
}
