/*
 * A configuration element that holds one key/value pair: the key is required and identifies the
 * entry, and the value may be left out.
 */
using System.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class DetailElement : ConfigurationElement
  {
    /// <summary>
    /// Required and used as the key within its DetailCollection.
    /// </summary>
    [ConfigurationProperty("key", IsRequired=true, IsKey=true)]
    public string Key
    {
      get
      {
        return (string)this["key"];
      }
      set
      {
        this["key"] = value;
      }
    }

    /// <summary>
    /// Because this value is not required, an entry may carry a key alone.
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
