/*
 * One status message: text, state, timestamp and an ICommand.
 */
using System;
using System.Windows.Input;

namespace RENVINIX.Atlas.Api.Status
{
    public interface IStatusMessageDetails
    {
        ICommand Command { get; }

        DateTime StatusDateTime { get; }

        StatusMessageState State { get; }

        string Text { get; }
    }
}
