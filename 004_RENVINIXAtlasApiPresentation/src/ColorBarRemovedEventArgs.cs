/*
 * Event data holding an old and a new color bar title, fixed at construction.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public sealed class ColorBarRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Neither title is checked for null.
        /// </summary>
        public ColorBarRemovedEventArgs(string oldColorBarTitle, string newColorBarTitle)
        {
            OldColorBarTitle = oldColorBarTitle;
            NewColorBarTitle = newColorBarTitle;
        }

        public string NewColorBarTitle { get; }
        public string OldColorBarTitle { get; }
    }
}
