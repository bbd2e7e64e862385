/*
 * Map of "multiInstanceSetting" elements keyed by Name, loaded and saved through
 * System.Configuration. The typed indexers, Add, Remove and Clear wrap the protected Base methods.
 * IsReadOnly returns false, so entries can be added, replaced or removed while the application
 * runs.
 */
using System.Configuration;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  [ConfigurationCollection(typeof(MultiInstanceSettingElement), AddItemName = "multiInstanceSetting", ClearItemsName = "")]
  internal sealed class MultiInstanceSettingCollection : ConfigurationElementCollection
  {
    public override ConfigurationElementCollectionType CollectionType
    {
      get { return ConfigurationElementCollectionType.BasicMap; }
    }

    protected override string ElementName
    {
      get { return "multiInstanceSetting"; }
    }

    public new MultiInstanceSettingElement this[string name]
    {
      get
      {
        return (MultiInstanceSettingElement)BaseGet(name);
      }
    }

    public new MultiInstanceSettingElement this[int index]
    {
      get
      {
        return (MultiInstanceSettingElement)BaseGet(index);
      }
      set
      {
        // Replaces in place: any element at the index is removed before the new value is inserted
        // at that same position, so the order stays the same.
        if (BaseGet(index) != null)
        {
          BaseRemoveAt(index);
        }
        BaseAdd(index, value);
      }
    }

    public void Add(MultiInstanceSettingElement details)
    {
      BaseAdd(details);
    }

    public void Clear()
    {
      BaseClear();
    }

    public int IndexOf(MultiInstanceSettingElement details)
    {
      return BaseIndexOf(details);
    }

    public override bool IsReadOnly()
    {
      return false;
    }

    public void Remove(MultiInstanceSettingElement category)
    {
      // Removes only an element already in the collection, looked up again by its Name.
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
      // Passing false means that adding a Name that already exists does not throw.
      BaseAdd(element, false);
    }

    protected override ConfigurationElement CreateNewElement()
    {
      return new MultiInstanceSettingElement();
    }

    protected override object GetElementKey(ConfigurationElement element)
    {
      return ((MultiInstanceSettingElement)element).Name;
    }
  }
}
