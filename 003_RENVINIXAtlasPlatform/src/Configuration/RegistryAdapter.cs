/*
 * Gives typed access to values under a configurable hive and subkey, so BaseRegistryKey and SubKey
 * must be set before any call. Each call opens the key afresh and disposes it. The listed
 * exception types become false or an empty array and never propagate.
 */
using System;
using Microsoft.Win32;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
    /// <summary>
    /// Reads and writes values under BaseRegistryKey\SubKey. Every failure (missing key, no
    /// access, no registry on this system) is reported as false, never thrown.
    /// </summary>
    internal sealed class RegistryAdapter : IRegistryAdapter
    {
        /// <summary>
        /// Only LocalMachine selects the machine hive; every other value falls back to the current
        /// user.
        /// </summary>
        public RegistryKeyType BaseRegistryKey { get; set; }

        /// <summary>
        /// A null or empty subkey means values are read and written directly on the hive root.
        /// </summary>
        public string SubKey { get; set; }

        public string[] GetAllSubKeyNames()
        {
            try
            {
                using var key = OpenSubKey(false);
                return key?.GetSubKeyNames() ?? Array.Empty<string>();
            }
            catch (Exception ex) when (IsRegistryFailure(ex))
            {
                return Array.Empty<string>();
            }
        }

        public bool ReadValue(string keyName, out int value)
        {
            value = 0;
            // Only DWORD values, which come back as int, are accepted; a stored string "5" returns
            // false.
            if (!TryRead(keyName, out var stored) || stored is not int intValue)
            {
                return false;
            }

            value = intValue;
            return true;
        }

        public bool ReadValue(string keyName, out string value)
        {
            value = null;
            if (!TryRead(keyName, out var stored) || stored == null)
            {
                return false;
            }

            // Whatever is stored is turned into text, so a DWORD of 7 gives "7".
            value = stored.ToString();
            return true;
        }

        public bool WriteValue(string keyName, int value)
        {
            return TryWrite(keyName, value, RegistryValueKind.DWord);
        }

        public bool WriteValue(string keyName, string value)
        {
            return TryWrite(keyName, value, RegistryValueKind.String);
        }

        private static bool IsRegistryFailure(Exception ex)
        {
            // This filter also catches ArgumentException, for example from a name the registry
            // rejects.
            return ex is PlatformNotSupportedException || ex is UnauthorizedAccessException || ex is System.Security.SecurityException || ex is System.IO.IOException || ex is ArgumentException;
        }

        private RegistryKey OpenBaseKey()
        {
            return BaseRegistryKey == RegistryKeyType.LocalMachine ? Registry.LocalMachine : Registry.CurrentUser;
        }

        private RegistryKey OpenSubKey(bool writable)
        {
            var baseKey = OpenBaseKey();
            if (string.IsNullOrEmpty(SubKey))
            {
                return baseKey;
            }

            // Writing creates any missing subkey path. Reading opens without creating, and an
            // absent key gives null.
            return writable ? baseKey.CreateSubKey(SubKey, true) : baseKey.OpenSubKey(SubKey, false);
        }

        private bool TryRead(string keyName, out object value)
        {
            value = null;
            try
            {
                using var key = OpenSubKey(false);
                value = key?.GetValue(keyName);
                // A null value here means either the key or the value is missing.
                return value != null;
            }
            catch (Exception ex) when (IsRegistryFailure(ex))
            {
                return false;
            }
        }

        private bool TryWrite(string keyName, object value, RegistryValueKind kind)
        {
            try
            {
                using var key = OpenSubKey(true);
                if (key == null)
                {
                    return false;
                }

                key.SetValue(keyName, value, kind);
                return true;
            }
            catch (Exception ex) when (IsRegistryFailure(ex))
            {
                return false;
            }
        }
    }
}
