/*
 * Wraps a setting element as ISetting. Type and Value read and write straight through to the
 * element. Details is a list of DetailModel wrappers built once in the constructor.
 * DebuggerDisplay shows the name and value in the debugger.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  [DebuggerDisplay("Name: {Name}  Value: {Value}")]
  internal sealed class SettingModel : ISetting
  {
    private readonly SettingElement setting;

    public SettingModel(SettingElement setting)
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

    public bool ReadOnly
    {
      get
      {
        return setting.ReadOnly;
      }
    }

    public string Type
    {
      get
      {
        return setting.Type;
      }
      set
      {
        setting.Type = value;
      }
    }

    public string Value
    {
      get
      {
        return setting.Value;
      }
      set
      {
        setting.Value = value;
      }
    }

    private void IntializeDetails()
    {
      // This snapshot is built only at construction and nothing here rebuilds it, but each
      // DetailModel still writes its value into the underlying detail element.
      Details = setting.Details.OfType<DetailElement>().Select(detail => new DetailModel(detail)).ToList();
    }
  }
}
