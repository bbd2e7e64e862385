namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Values follow declaration order, so inserting a member renumbers every later one. Append new
  /// modes at the end if values are ever stored.
  /// </summary>
  public enum InteractionMode
  {
    Default,
    CursorMove,
    // Datum mode used for panning
    ReadyToPan,
    /// <summary>
    /// Each gesture has a Ready state that comes before its matching In state.
    /// </summary>
    ReadyToDrag,
    ReadyToAutoPan,
    InPan,
    InAutoPan,
    InDrag,
    EventMarkerHover,
    ReadyForZoomBox,
    InZoomBox,
    DistributionHandleHover,
    ReadyToDistribute,
    InDistribute,
    LegendItemHover,
    ReadyToResizeReferenceCursor,
    ResizeReferenceCursor,
    /// <summary>
    /// The mouse is being offset with the current offset value being displayed,
    /// we cannot set the offset as the mouse is down
    /// </summary>
    SetPositionOffset,
    /// <summary>
    /// The mouse is ready to go into offset mode
    /// </summary>
    ReadyForSetPositionOffset,
    /// <summary>
    /// The mouse is in offset mode
    /// </summary>
    InSetPositionOffset,
    /// <summary>
    /// Ready for dragging a legend item to re-order it
    /// </summary>
    LegendItemReadyForDrag,
    /// <summary>
    /// The legend item is being dragged
    /// </summary>
    LegendItemInDrag,
    LegendItemDoubleClicked,
    PlaceReferenceLine
  }
}
