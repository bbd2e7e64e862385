/*
 * A configuration element for one named setting. The name is required and acts as the key; a value
 * string and a type string are optional, and a read-only flag defaults to false. A nested details
 * collection can go with it.
 */
using System.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class SettingElement : ConfigurationElement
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

    [ConfigurationProperty("type", IsRequired=false)]
    public string Type
    {
      get
      {
        return (string)this["type"];
      }
      set
      {
        this["type"] = value;
      }
    }

    /// <summary>
    /// Value and Type are kept as plain strings; nothing in this class converts Value according to
    /// Type.
    /// </summary>
    [ConfigurationProperty("value", IsRequired=false)]
    public string Value
    {
      get
      {
        return (string)this["value"];
      }
      set
      {
        this["value"] = value;
      }
    }
  }
}
