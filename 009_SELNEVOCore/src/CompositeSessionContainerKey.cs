/*
 * Wraps a single Guid in an immutable struct so these keys form their own type, apart from plain
 * Guids and the other key structs. Keys are made from a string, from a Guid, as a fresh random
 * value with NewKey, or with Parse. Formatting, ordering, equality and hashing all go straight to
 * the inner Guid, so two keys match exactly when their Guids do. Conversion to and from Guid is
 * explicit in both directions.
 */
using SELNEVO.Core;
using System;

namespace SELNEVO.Core
{
    [Serializable]
    public struct CompositeSessionContainerKey : IFormattable, IComparable,
        IComparable<CompositeSessionContainerKey>, IEquatable<CompositeSessionContainerKey>
    {
        /// <summary>
        /// The only state, and readonly, so a key never changes after it is built and its hash and
        /// ordering stay fixed while it sits in a dictionary or sorted set.
        /// </summary>
        private readonly Guid value;

        public static readonly CompositeSessionContainerKey Empty = (CompositeSessionContainerKey) Guid.Empty;


        public CompositeSessionContainerKey(string guid)
        {
            // Throws as Guid's string constructor does: ArgumentNullException for null and
            // FormatException for text that is not a GUID.
            value = new Guid(guid);
        }

        public CompositeSessionContainerKey(Guid guid)
        {
            value = guid;
        }

        public static CompositeSessionContainerKey NewKey()
        {
            return (CompositeSessionContainerKey) Guid.NewGuid();
        }

        public static CompositeSessionContainerKey Parse(string input)
        {
            return (CompositeSessionContainerKey) Guid.Parse(input);
        }

        public string ToString(string format)
        {
            return value.ToString(format);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        public int CompareTo(object obj)
        {
            // A null, any other type, or even a boxed plain Guid with the same value falls through
            // to 1, so it sorts before this key.
            if (obj is CompositeSessionContainerKey)
            {
                return CompareTo((CompositeSessionContainerKey) obj);
            }

            return 1;
        }

        public int CompareTo(CompositeSessionContainerKey other)
        {
            return value.CompareTo((Guid) other);
        }

        public override string ToString()
        {
            return value.ToString();
        }

        public bool Equals(CompositeSessionContainerKey other)
        {
            return value.Equals((Guid) other);
        }

        /// <summary>
        /// Both conversions are explicit, so a Guid never becomes a key unnoticed, and one key type
        /// can reach another only by casting through Guid.
        /// </summary>
        public static explicit operator CompositeSessionContainerKey(Guid value)
        {
            return new CompositeSessionContainerKey(value);
        }

        public static explicit operator Guid(CompositeSessionContainerKey instance)
        {
            return instance.value;
        }
        public override bool Equals(object obj)
        {
            return obj is CompositeSessionContainerKey && Equals((CompositeSessionContainerKey) obj);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public static bool operator ==(CompositeSessionContainerKey key1, CompositeSessionContainerKey key2)
        {
            return key1.value == key2.value;
        }

        public static bool operator !=(CompositeSessionContainerKey key1, CompositeSessionContainerKey key2)
        {
            return !(key1 == key2);
        }
    }
}
