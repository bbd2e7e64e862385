/*
 * Map of "setting" elements keyed by Name, loaded and saved through System.Configuration. The
 * typed indexers, Add, Remove and Clear wrap the protected Base methods. IsReadOnly returns false,
 * so entries can be changed at run time.
 */
using System.Configuration;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  [ConfigurationCollection(typeof(SettingElement), AddItemName = "setting", ClearItemsName = "")]
  internal sealed class SettingCollection : ConfigurationElementCollection
  {
    public override ConfigurationElementCollectionType CollectionType
    {
      get { return ConfigurationElementCollectionType.BasicMap; }
    }

    protected override string ElementName
    {
      get { return "setting"; }
    }

    public new SettingElement this[string name]
    {
      get
      {
        return (SettingElement)BaseGet(name);
      }
    }

    public new SettingElement this[int index]
    {
      get
      {
        return (SettingElement)BaseGet(index);
      }
      set
      {
        // Replaces in place: any element at the index is removed first, then the new value is
        // inserted at that same position.
        if (BaseGet(index) != null)
        {
          BaseRemoveAt(index);
        }
        BaseAdd(index, value);
      }
    }

    public void Add(SettingElement details)
    {
      BaseAdd(details);
    }

    public void Clear()
    {
      BaseClear();
    }

    public int IndexOf(SettingElement details)
    {
      return BaseIndexOf(details);
    }

    public override bool IsReadOnly()
    {
      return false;
    }

    public void Remove(SettingElement category)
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
      // Passing false means that adding an existing Name does not throw.
      BaseAdd(element, false);
    }

    protected override ConfigurationElement CreateNewElement()
    {
      return new SettingElement();
    }

    protected override object GetElementKey(ConfigurationElement element)
    {
      return ((SettingElement)element).Name;
    }
  }
}
