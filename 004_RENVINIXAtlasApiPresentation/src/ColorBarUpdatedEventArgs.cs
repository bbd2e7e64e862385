/*
 * Event data carrying a single color bar title, set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public sealed class ColorBarUpdatedEventArgs : EventArgs
    {
        public ColorBarUpdatedEventArgs(string title)
        {
            ColorBarTitle = title;
        }

        public string ColorBarTitle { get; }
    }
}
