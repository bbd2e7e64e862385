/*
 * Creates, updates and reads typed settings in two groups, application and RDA. The Try methods
 * return values through a generic out parameter, and a SQLRaceInitialized event is offered.
 */
using System;

namespace RENVINIX.Atlas.Api.Configuration;

public interface ISqlRaceConfigurationService
{
  event EventHandler SQLRaceInitialized;

  void CreateOrUpdateApplicationSetting(string settingName, object value);
  void CreateOrUpdateRDASetting(string settingName, object value);
  bool TryGetApplicationSetting<T>(string settingName, out T value);
  bool TryGetRDASetting<T>(string settingName, out T value);
}
