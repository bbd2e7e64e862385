/*
 * Holds category elements in a basic map keyed by each element's Name. Lookups, removals and adds
 * go through the base ConfigurationElementCollection methods. New entries parsed from
 * configuration are built by CreateNewElement.
 */
#region Using Directives
using System.Configuration;
#endregion

namespace RENVINIX.Atlas.Platform.Configuration
{
	[ConfigurationCollection(typeof(SettingElement), AddItemName = "category", ClearItemsName = "")]
	internal sealed class CategoryCollection : ConfigurationElementCollection
	{
		public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

		protected override string ElementName => "category";

		public CategoryElement this[int index]
		{
			get
			{
				return (CategoryElement)BaseGet(index);
			}
			// Replaces whatever sits at the index by removing it first, then inserting the new
			// element at that same position.
			set
			{
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		public new CategoryElement this[string name] => (CategoryElement)BaseGet(name);

		public void Add(CategoryElement details)
		{
			BaseAdd(details);
		}

		public void Clear()
		{
			BaseClear();
		}

		public int IndexOf(CategoryElement details)
		{
			return BaseIndexOf(details);
		}

		public override bool IsReadOnly() => false;

		/// <summary>
		/// Does nothing when the element is not in the collection; otherwise removes by its Name
		/// key rather than by position.
		/// </summary>
		public void Remove(CategoryElement category)
		{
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

		/// <summary>
		/// Passing false means an element whose key already exists does not raise an exception.
		/// </summary>
		protected override void BaseAdd(ConfigurationElement element)
		{
			BaseAdd(element, false);
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new CategoryElement();
		}

		/// <summary>
		/// Name is the key, so the string indexer and Remove(string) both match on it.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((CategoryElement)(element)).Name;
		}
	}
}
