/*
 * Holds one Guid in a readonly struct, giving these keys a type of their own that the compiler
 * keeps apart from Guids and the other key structs. A key comes from a string, a Guid, NewKey's
 * random value or Parse. Equality, hashing, ordering and text formatting are all taken from the
 * inner Guid.
 */
using SELNEVO.Core;
using System;

namespace SELNEVO.Core
{
    [Serializable]
    public struct CompositeSessionKey : IFormattable, IComparable, IComparable<CompositeSessionKey>, IEquatable<CompositeSessionKey>
	{
        /// <summary>
        /// Set once in a constructor and never changed, so the hash code stays stable for keys
        /// stored in hash-based collections.
        /// </summary>
        private readonly Guid value;

        public static readonly CompositeSessionKey Empty = (CompositeSessionKey) Guid.Empty;


        public CompositeSessionKey(string guid)
        {
            value = new Guid(guid);
        }

        public CompositeSessionKey(Guid guid)
        {
            value = guid;
        }

        public static CompositeSessionKey NewKey()
        {
            return (CompositeSessionKey)Guid.NewGuid();
        }

        public static CompositeSessionKey Parse(string input)
        {
            // Accepts the textual forms Guid.Parse accepts, such as with or without hyphens or
            // inside braces, and throws FormatException for anything else or ArgumentNullException
            // for null.
            return (CompositeSessionKey)Guid.Parse(input);
        }

        public string ToString(string format)
        {
            return value.ToString(format);
        }

        /// <summary>
        /// Uses Guid's default format: 32 lowercase hex digits in five hyphenated groups.
        /// </summary>
        public override string ToString()
        {
            return value.ToString();
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return value.ToString(format, formatProvider);
        }

        public int CompareTo(object obj)
        {
            if (obj is CompositeSessionKey)
            {
                return CompareTo((CompositeSessionKey)obj);
            }

            return 1;
        }

        public int CompareTo(CompositeSessionKey other)
        {
            // Delegating to Guid means sorted collections order these keys exactly as they would
            // order the underlying Guids.
            return value.CompareTo((Guid)other);
        }

        public bool Equals(CompositeSessionKey other)
        {
            return value.Equals((Guid)other);
        }

        public static explicit operator CompositeSessionKey(Guid value)
        {
            return new CompositeSessionKey(value);
        }

        public static explicit operator Guid(CompositeSessionKey instance)
        {
            return instance.value;
        }

        public override bool Equals(object obj)
        {
            // False for null, for any other type, and for a boxed Guid even when its value
            // matches.
            return obj is CompositeSessionKey && Equals((CompositeSessionKey)obj);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public static bool operator ==(CompositeSessionKey key1, CompositeSessionKey key2)
        {
            // Compares the inner Guids directly, which agrees with Equals and GetHashCode.
            return key1.value == key2.value;
        }

        public static bool operator !=(CompositeSessionKey key1, CompositeSessionKey key2)
        {
            return !(key1 == key2);
        }
    }
}
