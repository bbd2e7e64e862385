using System.ComponentModel;

namespace RENVINIX.Atlas.Api.Presentation
{
    /// <summary>
    /// The Description text is what users see, so changing it changes what is shown in the display
    /// properties.
    /// </summary>
    [TypeConverter(typeof(DescriptionConverter))]
    public enum LineStyle
    {
        [Description("Solid")]
        Solid,

        [Description("Dash Dash")]
        DashDash,

        [Description("Dot Dash")]
        DotDash,

        [Description("Dot Dot")]
        DotDot
    }

    /// <summary>
    /// The Description text is shown to users; the combined styles draw a line together with
    /// markers.
    /// </summary>
    [TypeConverter(typeof(DescriptionConverter))]
    public enum TraceLineStyle
    {
        [Description("Line")]
        Line,

        [Description("Small Point")]
        SmallPoint,

        [Description("Dot")]
        Dot,

        [Description("Box")]
        Box,

        [Description("Cross")]
        Cross,

        [Description("Line and Box")]
        LineAndBox,

        [Description("Line and Cross")]
        LineAndCross
    }

    /// <summary>
    /// Tracks a zoom box from the first drag until it is fixed in place.
    /// </summary>
    public enum ZoomBoxState
    {
        /// <summary>
        /// Zoom box needs to be drawn. When entering UNSET, cancel any zoom box selection. 
        /// </summary>
        Unset,

        /// <summary>
        /// Zoom box needs to be drawn. When entering SET, add the command to undo.
        /// </summary>
        Set,

        /// <summary>
        /// Zoom box has been drawn, with no more dragging.
        /// </summary>
        Latched,
    }
}
