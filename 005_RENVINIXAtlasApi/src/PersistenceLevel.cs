using System;

namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Flags start at one, so zero means no level, and both levels combined give 3.
  /// </summary>
  [Flags]
  public enum PersistenceLevel
  {
    /// <summary>
    /// The 'location' of the settings depends on the user: Administrator level user = local machine, otherwise current user.
    /// </summary>
    Local = 1 << 0,

    /// <summary>
    /// The settings are workbook specific.
    /// </summary>
    Workbook = 1 << 1,
    // Names other versions use.
    Installation = 1 << 2
  } // end of enum PersistenceLevel
}
