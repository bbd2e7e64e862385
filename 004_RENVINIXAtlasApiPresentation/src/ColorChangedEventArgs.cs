/*
 * Carries a colour to event handlers; the constructor sets it once and it is read-only afterwards.
 */
using System;
using System.Windows.Media;

namespace RENVINIX.Atlas.Api.Presentation
{
    public sealed class ColorChangedEventArgs : EventArgs
    {
        public ColorChangedEventArgs(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }
}
