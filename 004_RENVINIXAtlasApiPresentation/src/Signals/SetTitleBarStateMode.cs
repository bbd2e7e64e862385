namespace RENVINIX.Atlas.Api.Presentation.Signals
{
    /// <summary>
    /// Represents the settings for setting the title bar state.
    /// </summary>
    public enum SetTitleBarStateMode
    {
        /// <summary>
        /// Toggles the current window only.
        /// </summary>
        ToggleCurrent,

        /// <summary>
        /// Shows all windows.
        /// </summary>
        ShowAll,

        /// <summary>
        /// Hides all windows.
        /// </summary>
        HideAll,

        Toggle = ToggleCurrent,

        Show = ShowAll,

        Hide = HideAll
    }
}
