/*
 * Holds the "detail" elements of a configuration section as a map keyed by each element's Key,
 * loaded and saved through System.Configuration. The typed indexers, Add, Remove and Clear wrap
 * the protected Base methods. IsReadOnly returns false, so code can change the collection at run
 * time.
 */
using System.Configuration;

using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  [ConfigurationCollection(typeof(DetailElement), AddItemName = "detail", ClearItemsName = "")]
  internal sealed class DetailCollection : ConfigurationElementCollection
  {
    public override ConfigurationElementCollectionType CollectionType
    {
      get { return ConfigurationElementCollectionType.BasicMap; }
    }

    protected override string ElementName
    {
      get { return "detail"; }
    }

    public new DetailElement this[int index]
    {
      get
      {
        return (DetailElement)BaseGet(index);
      }
      set
      {
        // The setter replaces in place: any element at the index is removed first, then the new
        // value is inserted at that same position.
        if (BaseGet(index) != null)
        {
          BaseRemoveAt(index);
        }
        BaseAdd(index, value);
      }
    }

    public new DetailElement this[string name]
    {
      get
      {
        return (DetailElement)BaseGet(name);
      }
    }

    public DetailElement Add(DetailElement details)
    {
      BaseAdd(details);
      return details;
    }

    public void Clear()
    {
      BaseClear();
    }

    public int IndexOf(DetailElement details)
    {
      return BaseIndexOf(details);
    }

    public override bool IsReadOnly()
    {
      return false;
    }

    public void Remove(DetailElement detail)
    {
      // Removes only when this element is already in the collection, and then removes it by its
      // Key.
      if (BaseIndexOf(detail) >= 0)
      {
        BaseRemove(detail.Key);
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
      // Passing false means that adding a Key that already exists does not throw.
      BaseAdd(element, false);
    }

    protected override ConfigurationElement CreateNewElement()
    {
      return new DetailElement();
    }

    protected override object GetElementKey(ConfigurationElement element)
    {
      return ((DetailElement)element).Key;
    }
  }
}
