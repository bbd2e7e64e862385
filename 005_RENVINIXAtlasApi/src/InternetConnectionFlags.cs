using System;

namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// These are bit flags, so several can be set at once. Test them with a mask. 0x08 is declared
  /// last but keeps its value.
  /// </summary>
  [Flags]
  public enum InternetConnectionFlags
  {
    InternetConnectionMODEM = 0x01,
    /// <summary>
    /// Local system is on a LAN
    /// </summary>
    InternetConnectionLAN = 0x02,
    InternetConnectionProxy = 0x04,
    /// <summary>
    /// Local system has RAS installed
    /// </summary>
    InternetRASInstalled = 0x10,
    /// <summary>
    /// Local system is offline
    /// </summary>
    InternetConnectionOffline = 0x20,
    /// <summary>
    /// Local system is configured for Internet
    /// </summary>
    InternetConnectionConfigured = 0x40,
    InternetConnectionMODEMBusy = 0x08
  }
}
