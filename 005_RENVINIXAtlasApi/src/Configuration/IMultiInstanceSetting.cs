/*
 * A named setting that may be read-only and holds instance settings, which can be added and
 * removed.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface IMultiInstanceSetting
  {
    IEnumerable<IInstanceSetting> InstanceSettings { get; }

    string Name { get; }
    bool ReadOnly { get; }

    void AddInstance(IInstanceSetting instance);

    void RemoveInstance(IInstanceSetting instance);
  }
}
