/*
 * Flags for statistic levels, each a single bit so they combine. Display attributes set the
 * listing order, and None is hidden from browsing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RENVINIX.Atlas.Api
{
  [Flags]
  public enum StatisticLevel
  {
    [Browsable(false)]
    None = 0,
    [Display(Order = 2)]
    Display = 1 << 0,

    [Display(Order = 3)]
    Lap = 1 << 1,

    [Display(Order = 4)]
    Session = 1 << 2,

    [Display(Order = 5)]
    ReferenceCursor = 1 << 3,

    /// <summary>
    /// All is its own bit, not the union of the other flags; Order 1 lists it first.
    /// </summary>
    [Display(Order = 1)]
    All = 1 << 4,
    // Names other versions use.
    Cell = 1 << 5,
    Chunk = 1 << 6,
    CrossSession = 1 << 7,
    MultiSessionCompare = 1 << 8,
    Reference = 1 << 9
  }
}
