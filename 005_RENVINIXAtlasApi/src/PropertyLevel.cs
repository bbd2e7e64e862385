using System;

namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Multi is Local | Global, which is 3. HasFlag(Local) is also true for Multi, and
  /// HasFlag(Default) is true for every value.
  /// </summary>
  [Flags]
  public enum PropertyLevel
  {
    /// <summary>
    ///The property defined had no sync code.
    /// </summary>
    Default = 0,

    /// <summary>
    /// The property is defined in an object that is not the global.
    /// </summary>
    Local = 1,

    /// <summary>
    /// The property is defined in the global object.
    /// </summary>
    Global = 2,

    /// <summary>
    /// The property is defined in the both the global and local objects.
    /// </summary>
    Multi = Local | Global,
    // Names other versions use.
    Application = 1 << 2,
    Display = 1 << 3,
    Header = 1 << 4,
    None = 1 << 5,
    Normal = 1 << 6,
    Preference = 1 << 7,
    Primary = 1 << 8,
    Varies = 1 << 9
  }
}
