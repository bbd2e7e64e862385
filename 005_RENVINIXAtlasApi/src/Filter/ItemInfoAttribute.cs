/*
 * Defines an immutable key/value pair with value equality. Null key or value becomes an empty
 * string, so equality and hashing never see null. FilterCollection.Groups relies on this equality
 * to remove duplicates.
 */
using System;

namespace RENVINIX.Atlas.Api.Filter
{
    public class ItemInfoAttribute : IEquatable<ItemInfoAttribute>
    {
        public readonly string Key;

        public readonly string Value;

        public ItemInfoAttribute(string key, string value)
        {
            Key = key ?? string.Empty;
            Value = value ?? string.Empty;
        }

        #region Operators
        public bool Equals(ItemInfoAttribute other)
        {
            // Both parts are compared with ordinal, case-sensitive string ==.
            return other != null && Key == other.Key && Value == other.Value;
        }
        #endregion

        public override int GetHashCode()
        {
            // The sum means (a,b) and (b,a) get the same hash, although they are not equal.
            return Key.GetHashCode() + Value.GetHashCode();
        }
    }
}
