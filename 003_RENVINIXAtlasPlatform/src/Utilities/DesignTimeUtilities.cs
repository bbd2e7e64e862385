/*
 * Guards code meant only for design time. It returns true when the current process name,
 * lowercased, is one of the listed designer host names, and throws otherwise, so it never returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace RENVINIX.Atlas.Platform.Utilities
{
    internal static class DesignTimeUtilities
    {
        #region Public

        public static bool CheckIfInsideVisualStudio()
        {
            if (VsProcessNames.Contains(Process.GetCurrentProcess().ProcessName.ToLower()))
            {
                return true;
            }

            throw new NotSupportedException($"For DesignTime only - This method is not supported for process {Process.GetCurrentProcess().ProcessName}.");
        }

        #endregion

        #region Fields

        /// <summary>
        /// Names are compared against a lowercased process name, so entries must be lowercase.
        /// </summary>
        private static readonly IList<string> VsProcessNames = [ "devenv", "xdesproc" ];

        #endregion
    }
}
