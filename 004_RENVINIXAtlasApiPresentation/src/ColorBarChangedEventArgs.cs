/*
 * Event data carrying a color bar title and the Guid of the display that owns it, both fixed at
 * construction.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation
{
    public sealed class ColorBarChangedEventArgs : EventArgs
    {
        public ColorBarChangedEventArgs(Guid ownerDisplayId, string title)
        {
            OwnerDisplayId = ownerDisplayId;
            ColorBarTitle = title;
        }

        public string ColorBarTitle { get; }

        public Guid OwnerDisplayId { get; }
    }
}
