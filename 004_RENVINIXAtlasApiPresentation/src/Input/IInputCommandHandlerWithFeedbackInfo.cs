/*
 * Handler info whose Handle delegate returns a bool result.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Input
{
    public interface IInputCommandHandlerWithFeedbackInfo : IInputCommandHandlerInfoBase
    {
        Func<object, KeyInputInfo, bool> Handle { get; }
    }
}
