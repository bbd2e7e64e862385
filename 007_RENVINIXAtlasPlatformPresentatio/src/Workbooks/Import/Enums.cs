namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
    /// <summary>
    /// The explicit values match the numbers stored in imported workbooks, so don't renumber them.
    /// </summary>
    internal enum CursorMode
    {
        Gradient = 0,
        CrossHair = 1,
        Value = 2
    }

    /// <summary>
    /// Whether a display's values restart on each lap; imported displays start with it off.
    /// </summary>
    internal enum DisplayResetPerLap
    {
        Off = 0
    }

    internal enum GridSize
    {
        None = 0,
        Fine = 1,
        Normal = 2,
        Coarse = 3,
        Custom = 4
    }

    public enum HighlightMode
    {
        None,
        Highlight,
        Flash,
        Pulse
    }

    /// <summary>
    /// The values match the display's LegendPosition numbers in DisplayPropertiesHelper, so don't
    /// renumber them.
    /// </summary>
    internal enum LegendPosition
    {
        Top = 1,
        Left = 0,
        Right = 2,
        Bottom = 3
    }

    internal enum XAxisMode
    {
        Time,
        Distance
    }
}
