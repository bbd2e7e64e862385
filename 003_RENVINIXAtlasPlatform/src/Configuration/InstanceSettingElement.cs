/*
 * Configuration element for one named instance. Name is the required key that
 * InstanceSettingCollection uses, and "details" holds an optional nested DetailCollection of
 * key/value entries.
 */
using System.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class InstanceSettingElement : ConfigurationElement
  {
    [ConfigurationProperty("details", IsRequired=false, IsKey=false)]
    public DetailCollection Details
    {
      get
      {
        return (DetailCollection)this["details"];
      }
      set
      {
        this["details"] = value;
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
  }
}
