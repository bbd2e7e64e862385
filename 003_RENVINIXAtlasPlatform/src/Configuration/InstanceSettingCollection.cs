/*
 * Map of "instanceSetting" elements keyed by Name, loaded and saved through System.Configuration.
 * The public members wrap the protected Base methods, and IsReadOnly returning false keeps the
 * collection editable at run time. MultiInstanceSettingModel adds to it and removes from it by
 * name.
 */
using System.Configuration;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  [ConfigurationCollection(typeof(InstanceSettingElement), AddItemName = "instanceSetting", ClearItemsName = "")]
  internal sealed class InstanceSettingCollection : ConfigurationElementCollection
  {
    public override ConfigurationElementCollectionType CollectionType
    {
      get { return ConfigurationElementCollectionType.BasicMap; }
    }

    protected override string ElementName
    {
      get { return "instanceSetting"; }
    }

    public new InstanceSettingElement this[string name]
    {
      get
      {
        return (InstanceSettingElement)BaseGet(name);
      }
    }

    public new InstanceSettingElement this[int index]
    {
      get
      {
        return (InstanceSettingElement)BaseGet(index);
      }
      set
      {
        // Replaces in place: any element at the index is removed before the new one is inserted at
        // that position.
        if (BaseGet(index) != null)
        {
          BaseRemoveAt(index);
        }
        BaseAdd(index, value);
      }
    }

    public void Add(InstanceSettingElement details)
    {
      BaseAdd(details);
    }

    public void Clear()
    {
      BaseClear();
    }

    public int IndexOf(InstanceSettingElement details)
    {
      return BaseIndexOf(details);
    }

    public override bool IsReadOnly()
    {
      return false;
    }

    public void Remove(InstanceSettingElement category)
    {
      // Only an element already in the collection is removed, and it is removed by its Name.
      if (BaseIndexOf(category) >= 0)
      {
        BaseRemove(category.Name);
      }
    }

    public void Remove(string name)
    {
      BaseRemove(name);
    }

    public void RemoveAt(int index)
    {
      BaseRemoveAt(index);
    }

    protected override void BaseAdd(ConfigurationElement element)
    {
      // The false flag means that adding a duplicate Name does not throw.
      BaseAdd(element, false);
    }

    protected override ConfigurationElement CreateNewElement()
    {
      return new InstanceSettingElement();
    }

    protected override object GetElementKey(ConfigurationElement element)
    {
      return ((InstanceSettingElement)element).Name;
    }
  }
}
