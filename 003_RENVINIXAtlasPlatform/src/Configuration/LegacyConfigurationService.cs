/*
 * Reads and writes settings in the current user's registry under one fixed program key, with each
 * subkey acting as a group and each value as a setting. The typed getters turn a stored value into
 * a bool, int or string, and return false when it is missing, unreadable or of a form they don't
 * accept. SetDefaultValue writes only when nothing can be read yet. Registry failures of a fixed
 * set of exception types are caught, logged unless suppressed, and turned into false or an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;

namespace RENVINIX.Atlas.Platform.Configuration
{
    /// <summary>
    /// Settings kept by earlier versions in the current user's registry, one subkey per group
    /// under the program's key. Failures (no key, no access, no registry on this system) come back
    /// as false and are logged unless the caller suppresses it.
    /// </summary>
    internal sealed class LegacyConfigurationService : ILegacyConfigurationService
    {
        /// <summary>
        /// This is the fixed root under the current user's hive; each group's path is this root
        /// plus a backslash and the group name.
        /// </summary>
        private const string RootKeyPath = @"SOFTWARE\Northwind Systems\ATLAS\10";

        private readonly ILogger logger;

        public LegacyConfigurationService(ILogger logger)
        {
            this.logger = logger;
        }

        public IDictionary<string, IList<RegistrySettingItem>> GetAllSettings()
        {
            // This dictionary is returned even after a failure, so groups gathered before the
            // exception are kept.
            var settings = new Dictionary<string, IList<RegistrySettingItem>>();
            try
            {
                using var rootKey = Registry.CurrentUser.OpenSubKey(RootKeyPath, false);
                // A missing root key means nothing has been stored yet, so the empty result comes
                // back without logging.
                if (rootKey == null)
                {
                    return settings;
                }

                foreach (var subKeyName in rootKey.GetSubKeyNames())
                {
                    using var subKey = rootKey.OpenSubKey(subKeyName, false);
                    var items = new List<RegistrySettingItem>();
                    // A subkey that cannot be opened gives null and becomes an empty group instead
                    // of throwing.
                    foreach (var valueName in subKey?.GetValueNames() ?? Array.Empty<string>())
                    {
                        items.Add(new RegistrySettingItem(valueName, subKey.GetValue(valueName)));
                    }

                    settings[subKeyName] = items;
                }
            }
            catch (Exception ex) when (IsRegistryFailure(ex))
            {
                // Only the exception types in IsRegistryFailure are caught; any other exception
                // reaches the caller.
                logger.Error("Failed to read the legacy settings.", ex);
            }

            return settings;
        }

        public bool GetValue(string subKeyName, string settingName, out bool value, bool suppressReadError = false)
        {
            // The output is false on every failing path.
            value = false;
            if (!TryRead(subKeyName, settingName, suppressReadError, out var stored))
            {
                return false;
            }

            switch (stored)
            {
                // DWORD values come back as int, and any non-zero value counts as true, so 1 and 5
                // both read as true.
                case int intValue:
                    value = intValue != 0;
                    return true;
                // A string is accepted only if bool.TryParse takes it, such as "True" or "false";
                // the string "1" fails. Any other kind, for example a QWORD that comes back as
                // long, falls to the default branch and returns false.
                case string text when bool.TryParse(text, out var parsed):
                    value = parsed;
                    return true;
                default:
                    return false;
            }
        }

        public bool GetValue(string subKeyName, string settingName, out int value, bool suppressReadError = false)
        {
            value = 0;
            if (!TryRead(subKeyName, settingName, suppressReadError, out var stored))
            {
                return false;
            }

            switch (stored)
            {
                case int intValue:
                    value = intValue;
                    return true;
                // This parse uses the invariant culture with NumberStyles.Integer, which allows
                // surrounding whitespace and a leading sign, so " -12 " reads as -12.
                case string text when int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed):
                    value = parsed;
                    return true;
                default:
                    return false;
            }
        }

        public bool GetValue(string subKeyName, string settingName, out string value, bool suppressReadError = false)
        {
            value = null;
            if (!TryRead(subKeyName, settingName, suppressReadError, out var stored))
            {
                return false;
            }

            // Any stored kind counts here, converted with the invariant culture, so a DWORD of 42
            // gives "42".
            value = Convert.ToString(stored, CultureInfo.InvariantCulture);
            return true;
        }

        public void SetDefaultValue(string subKeyName, string settingName, bool defaultValue)
        {
            // The read is suppressed so that a missing value logs nothing. A value that exists in
            // any form, even one the typed getter would reject, is left alone; a read that throws
            // also leads to a write.
            if (!TryRead(subKeyName, settingName, true, out _))
            {
                WriteValue(subKeyName, settingName, defaultValue);
            }
        }

        public void SetDefaultValue(string subKeyName, string settingName, int defaultValue)
        {
            if (!TryRead(subKeyName, settingName, true, out _))
            {
                WriteValue(subKeyName, settingName, defaultValue);
            }
        }

        public void SetDefaultValue(string subKeyName, string settingName, string defaultValue)
        {
            if (!TryRead(subKeyName, settingName, true, out _))
            {
                WriteValue(subKeyName, settingName, defaultValue);
            }
        }

        public bool WriteValue(string subKeyName, string settingName, bool value)
        {
            // A bool is stored as DWORD 1 or 0, which GetValue(bool) reads back through its int
            // branch.
            return TryWrite(subKeyName, settingName, value ? 1 : 0, RegistryValueKind.DWord);
        }

        public bool WriteValue(string subKeyName, string settingName, int value)
        {
            return TryWrite(subKeyName, settingName, value, RegistryValueKind.DWord);
        }

        public bool WriteValue(string subKeyName, string settingName, string value)
        {
            // A null string is stored as an empty string, so reading it back gives "" and not
            // null.
            return TryWrite(subKeyName, settingName, value ?? string.Empty, RegistryValueKind.String);
        }

        private static bool IsRegistryFailure(Exception ex)
        {
            return ex is PlatformNotSupportedException || ex is UnauthorizedAccessException || ex is System.Security.SecurityException || ex is System.IO.IOException;
        }

        private bool TryRead(string subKeyName, string settingName, bool suppressReadError, out object value)
        {
            value = null;
            try
            {
                // A missing group key gives null, and then GetValue is skipped, so a missing group
                // and a missing setting both end as "not found".
                using var key = Registry.CurrentUser.OpenSubKey(RootKeyPath + "\\" + subKeyName, false);
                value = key?.GetValue(settingName);
            }
            catch (Exception ex) when (IsRegistryFailure(ex))
            {
                if (!suppressReadError)
                {
                    logger.Error("Failed to read legacy setting " + subKeyName + "\\" + settingName, ex);
                }

                return false;
            }

            // A missing value is logged apart from exceptions, and only when the caller has not
            // suppressed it.
            if (value == null && !suppressReadError)
            {
                logger.Error("Legacy setting " + subKeyName + "\\" + settingName + " not found.");
            }

            return value != null;
        }

        private bool TryWrite(string subKeyName, string settingName, object value, RegistryValueKind kind)
        {
            try
            {
                // CreateSubKey creates the group, and the root if needed, so the first write to a
                // new group succeeds.
                using var key = Registry.CurrentUser.CreateSubKey(RootKeyPath + "\\" + subKeyName, true);
                key.SetValue(settingName, value, kind);
                return true;
            }
            catch (Exception ex) when (IsRegistryFailure(ex))
            {
                logger.Error("Failed to write legacy setting " + subKeyName + "\\" + settingName, ex);
                return false;
            }
        }
    }
}
