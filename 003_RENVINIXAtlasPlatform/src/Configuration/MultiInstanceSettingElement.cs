/*
 * A configuration element for one named setting that holds a collection of per-instance settings.
 * The name is required and acts as its key, and an optional read-only flag goes with it.
 */
using System.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class MultiInstanceSettingElement : ConfigurationElement
  {
    [ConfigurationProperty("instanceSettings", IsRequired=false, IsKey=false)]
    public InstanceSettingCollection InstanceSettings
    {
      get
      {
        return (InstanceSettingCollection)this["instanceSettings"];
      }
      set
      {
        this["instanceSettings"] = value;
      }
    }

    [ConfigurationProperty("name", IsRequired=true, IsKey=true)]
    public string Name
    {
      get
      {
        return (string)this["name"];
      }
      set
      {
        this["name"] = value;
      }
    }

    /// <summary>
    /// This defaults to false when the attribute is absent, so the bool cast in the getter always
    /// has a value to unbox.
    /// </summary>
    [ConfigurationProperty("readOnly", IsRequired=false, DefaultValue=false)]
    public bool ReadOnly
    {
      get
      {
        return (bool)this["readOnly"];
      }
      set
      {
        this["readOnly"] = value;
      }
    }
  }
}
