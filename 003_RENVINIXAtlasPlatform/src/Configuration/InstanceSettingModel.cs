/*
 * Wraps an instance setting element as IInstanceSetting. Details is a snapshot list of DetailModel
 * wrappers, built in the constructor and rebuilt after AddDetail so it includes the new entry.
 */
using System.Collections.Generic;
using System.Linq;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class InstanceSettingModel : IInstanceSetting
  {
    private readonly InstanceSettingElement setting;

    public InstanceSettingModel(InstanceSettingElement setting)
    {
      this.setting = setting;
      IntializeDetails();
    }

    public IEnumerable<IDetail> Details { get; private set; }

    public string Name
    {
      get
      {
        return setting.Name;
      }
    }

    public void AddDetail(IDetail detail)
    {
      // Copies the key and value into a new element, so later changes to the passed detail do not
      // reach the configuration.
      var item = new DetailElement { Key = detail.Key, Value = detail.Value };
      setting.Details.Add(item);
      IntializeDetails();
    }

    private void IntializeDetails()
    {
      Details = setting.Details.OfType<DetailElement>().Select(detail => new DetailModel(detail)).ToList();
    }
  }
}
