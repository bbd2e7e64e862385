/*
 * Holds SubCategoryElement entries in the .NET configuration system, keyed by Name as a BasicMap
 * whose entries appear as "subCategory" elements. The public members wrap the Base* collection
 * helpers; adds go through BaseAdd without throwing on an existing key.
 */
using System.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
    [ConfigurationCollection(typeof(SettingElement), AddItemName = "subCategory", ClearItemsName = "")]
    internal sealed class SubCategoryCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

        protected override string ElementName => "subCategory";

        /// <summary>
        /// Replaces the entry at the index: any existing element there is removed first, then the
        /// new one is inserted at that position.
        /// </summary>
        public SubCategoryElement this[int index]
        {
            get => (SubCategoryElement)BaseGet(index);
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public SubCategoryElement this[string name] => (SubCategoryElement)BaseGet(name);

        public SubCategoryElement Add(SubCategoryElement details)
        {
            BaseAdd(details);
            return details;
        }

        public void Clear()
        {
            BaseClear();
        }

        public int IndexOf(SubCategoryElement details)
        {
            return BaseIndexOf(details);
        }

        public override bool IsReadOnly()
        {
            return false;
        }


        /// <summary>
        /// Removes only when the element is in the collection, then removes by its Name key.
        /// </summary>
        public void Remove(SubCategoryElement category)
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
        /// Passes throwIfExists as false, so adding an element whose key is already present does
        /// not throw.
        /// </summary>
        protected override void BaseAdd(ConfigurationElement element)
        {
            BaseAdd(element, false);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SubCategoryElement();
        }

        /// <summary>
        /// Name is the key, matching the IsKey attribute on SubCategoryElement.Name.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SubCategoryElement)element).Name;
        }
    }
}
