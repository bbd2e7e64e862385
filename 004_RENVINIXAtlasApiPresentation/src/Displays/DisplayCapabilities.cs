/*
 * Bit flags a display combines to declare which zoom, cursor, scaling and distribution features it
 * supports.
 */
using System;

namespace RENVINIX.Atlas.Api.Presentation.Displays
{
    [Flags]
    public enum DisplayCapabilities
    {
        None = 0,
        ZoomBox = 1,
        UndoZoom = 2,
        RedoZoom = 4,
        CrossHairCursor = 8,
        ValueCursor = 16,
        GradientCursor = 32,
        HideCursor = 64,
        AutoScale = 128,
        ResetAutoScale = 256,
        DistributeParameters = 512,
        ResetDistributeParameters = 1024,
        //Groups
        Zoom = ZoomBox | UndoZoom | RedoZoom,
        /// <summary>
        /// All sets every single bit from 1 to 1024, so its value is 2047, while Zoom alone is 7.
        /// </summary>
        All = Zoom | CrossHairCursor | ValueCursor | GradientCursor | HideCursor | AutoScale | ResetAutoScale | DistributeParameters | ResetDistributeParameters
    }
}
