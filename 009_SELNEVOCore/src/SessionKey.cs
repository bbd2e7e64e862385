/*
 * Keeps a single Guid inside an immutable struct so these keys have a separate type, apart from
 * Guids and the other key structs. Construction, parsing, formatting, equality, hashing and
 * ordering all pass through to the inner Guid. ToByteArray also exposes the Guid's raw bytes.
 */
using SELNEVO.Core;
using System;

namespace SELNEVO.Core
{
	[System.Serializable]
	public struct SessionKey : System.IFormattable, System.IComparable, System.IComparable<SessionKey>, System.IEquatable<SessionKey>
	{
        private readonly Guid value;

		/// <summary>
		/// Built through the explicit Guid cast and holding Guid.Empty.
		/// </summary>
		public static readonly SessionKey Empty = (SessionKey) Guid.Empty;


		public SessionKey(string guid)
		{
		    // Invalid text raises FormatException and null raises ArgumentNullException, both from
		    // Guid's constructor.
		    value = new Guid(guid);
		}

        public SessionKey(Guid guid)
        {
            value = guid;
        }

        public static SessionKey NewKey()
        {
            return (SessionKey) Guid.NewGuid();
        }

        public static SessionKey Parse(string input)
        {
            return (SessionKey)Guid.Parse(input);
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
            if (obj is SessionKey)
            {
                return CompareTo((SessionKey)obj);
            }

            // Any non-SessionKey argument, null included, yields 1 and so sorts before this key.
            return 1;
        }

        public override string ToString()
        {
            return value.ToString();
        }

        public int CompareTo(SessionKey other)
        {
            return value.CompareTo((Guid) other);
        }

        public bool Equals(SessionKey other)
        {
            return value.Equals((Guid) other);
        }

        public static explicit operator SessionKey(Guid value)
        {
            return new SessionKey(value);
        }

        public static explicit operator Guid(SessionKey instance)
        {
            return instance.value;
        }

        public override bool Equals(object obj)
		{
			return obj is SessionKey && Equals((SessionKey) obj);
		}

		public override int GetHashCode()
		{
            return value.GetHashCode();
        }

        public static bool operator ==(SessionKey key1, SessionKey key2)
        {
            return key1.value == key2.value;
        }

        public static bool operator !=(SessionKey key1, SessionKey key2)
        {
            return !(key1 == key2);
        }
        /// <summary>
        /// Returns a new 16-byte array in Guid's own layout, where the first three groups are
        /// little-endian, so the bytes differ in order from the hex text; new Guid(bytes) gives
        /// back the same value.
        /// </summary>
        public byte[] ToByteArray()
        {
            return value.ToByteArray();
        }
    }
}
