/*
 * Combinable panel edge flags, e.g. Left | Top gives 9.
 */
using System;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Panels
{
    [Flags]
    public enum StickyPosition
    {
        None = 0,
        Left = 1,
        Right = 2,
        Bottom = 4,
        Top = 8
    }
}
