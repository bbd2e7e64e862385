/*
 * Wraps the SQL Race Core for initialization and settings. SQLRaceInitialized calls a handler at
 * once if Core is already initialized; otherwise it stores the handler until Core raises
 * CoreInitialized. Settings are written to the API or RDA store with a SettingsType chosen from
 * the value's runtime type code, and they are read back through Core's typed TryGet methods.
 */
using System;
using RENVINIX.Atlas.Api.Configuration;
using MESL.SqlRace.Common.ConfigurationStore;
using MESL.SqlRace.Domain;


namespace RENVINIX.Atlas.Platform.Configuration
{
    internal class SqlRaceConfigurationService : ISqlRaceConfigurationService
    {
        /// <summary>
        /// Handlers added before Core initialized. They stay after firing, so they run again if
        /// CoreInitialized is raised again.
        /// </summary>
        private EventHandler sqlRaceInitializedDelegate;

        public SqlRaceConfigurationService()
        {
            // Subscribed for the life of Core's event and never removed; each instance relays to
            // its own stored handlers.
            Core.CoreInitialized += (sender, args) =>
            {
                sqlRaceInitializedDelegate?.Invoke(this, EventArgs.Empty);
            };
        }

        public event EventHandler SQLRaceInitialized
        {
            // A late subscriber is invoked synchronously inside the add and is not stored, so it
            // gets no later relay.
            add
            {
                if (Core.IsInitialized)
                {
                    value.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    sqlRaceInitializedDelegate += value;
                }
            }
            remove => sqlRaceInitializedDelegate -= value;
            
        }

        /// <summary>
        /// Calls GetType on the value, so a null value throws. Type codes with no case, such as
        /// Single, Decimal, Int16 or Char, reach the default branch and write nothing.
        /// </summary>
        public void CreateOrUpdateApplicationSetting(string settingName, object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    Core.CreateOrUpdateAPISetting(settingName, value, SettingsType.SystemBool);
                    break;
                // Byte maps to UserBool, while every other case uses a System type.
                case TypeCode.Byte:
                    Core.CreateOrUpdateAPISetting(settingName, value, SettingsType.UserBool);
                    break;
                case TypeCode.Int32:
                    Core.CreateOrUpdateAPISetting(settingName, value, SettingsType.SystemInt);
                    break;
                case TypeCode.Int64:
                    Core.CreateOrUpdateAPISetting(settingName, value, SettingsType.SystemLong);
                    break;
                case TypeCode.Double:
                    Core.CreateOrUpdateAPISetting(settingName, value, SettingsType.SystemDouble);
                    break;
                case TypeCode.DateTime:
                    Core.CreateOrUpdateAPISetting(settingName, value, SettingsType.SystemDateTime);
                    break;
                case TypeCode.String:
                    Core.CreateOrUpdateAPISetting(settingName, value, SettingsType.SystemString);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same type-code mapping as CreateOrUpdateApplicationSetting, written to the RDA store.
        /// </summary>
        public void CreateOrUpdateRDASetting(string settingName, object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    Core.CreateOrUpdateRDASetting(settingName, value, SettingsType.SystemBool);
                    break;
                case TypeCode.Byte:
                    Core.CreateOrUpdateRDASetting(settingName, value, SettingsType.UserBool);
                    break;
                case TypeCode.Int32:
                    Core.CreateOrUpdateRDASetting(settingName, value, SettingsType.SystemInt);
                    break;
                case TypeCode.Int64:
                    Core.CreateOrUpdateRDASetting(settingName, value, SettingsType.SystemLong);
                    break;
                case TypeCode.Double:
                    Core.CreateOrUpdateRDASetting(settingName, value, SettingsType.SystemDouble);
                    break;
                case TypeCode.DateTime:
                    Core.CreateOrUpdateRDASetting(settingName, value, SettingsType.SystemDateTime);
                    break;
                case TypeCode.String:
                    Core.CreateOrUpdateRDASetting(settingName, value, SettingsType.SystemString);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The caller's T decides how Core reads the stored value; the result comes straight from
        /// Core.
        /// </summary>
        public bool TryGetApplicationSetting<T>(string settingName, out T value)
        {
            return Core.TryGetAPISetting(settingName, out value);
        }

        public bool TryGetRDASetting<T>(string settingName, out T value)
        {
            return Core.TryGetRDASetting(settingName, out value);
        }
    }
}
