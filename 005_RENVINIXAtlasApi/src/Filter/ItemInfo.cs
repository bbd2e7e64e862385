/*
 * Describes a named item as a list of key/value attributes and enumerates over them. Filtering
 * reads only Attributes. A key may appear several times with different values, and
 * FilterGroup.IsItemInfoOn accepts the item if any of those values matches.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Filter
{
    public class ItemInfo : IEnumerable<ItemInfoAttribute>
    {
        /// <summary>
        /// A public mutable field, initialised to an empty list by the parameterless constructor.
        /// </summary>
        public List<ItemInfoAttribute> Attributes;

        public string Name;

        public ItemInfo()
        {
            Attributes = new List<ItemInfoAttribute>();
        }

        public ItemInfo(string name): this()
        {
            Name = name;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Attributes.GetEnumerator();
        }

        public IEnumerator<ItemInfoAttribute> GetEnumerator()
        {
            return Attributes.GetEnumerator();
        }
    }
}
