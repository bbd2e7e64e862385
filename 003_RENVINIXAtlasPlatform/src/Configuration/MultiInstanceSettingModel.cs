/*
 * Wraps a multi-instance setting element as IMultiInstanceSetting. InstanceSettings is a snapshot
 * list of InstanceSettingModel wrappers, rebuilt after every add or remove, so a list obtained
 * earlier does not see later changes.
 */
using System.Collections.Generic;
using System.Linq;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class MultiInstanceSettingModel : IMultiInstanceSetting
  {
    private readonly MultiInstanceSettingElement setting;

    public MultiInstanceSettingModel(MultiInstanceSettingElement setting)
    {
      this.setting = setting;
      IntializeInstances();
    }

    public IEnumerable<IInstanceSetting> InstanceSettings { get; private set; }

    public string Name
    {
      get
      {
        return setting.Name;
      }
    }

    public bool ReadOnly
    {
      get
      {
        return setting.ReadOnly;
      }
    }

    public void AddInstance(IInstanceSetting instance)
    {
      // Only the name is copied; the new instance starts with an empty details collection,
      // whatever details the passed instance carries.
      var item = new InstanceSettingElement { Name = instance.Name, Details = new DetailCollection() };
      setting.InstanceSettings.Add(item);
      IntializeInstances();
    }

    public void RemoveInstance(IInstanceSetting instance)
    {
      // Removes by name, so the entry with that name goes even if it is a different object from
      // the one passed.
      setting.InstanceSettings.Remove(instance.Name);
      IntializeInstances();
    }

    private void IntializeInstances()
    {
      InstanceSettings = setting.InstanceSettings.OfType<InstanceSettingElement>().Select(detail => new InstanceSettingModel(detail)).ToList();
    }
  }
}
