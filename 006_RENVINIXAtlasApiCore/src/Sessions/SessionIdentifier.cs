using System;

namespace RENVINIX.Atlas.Api.Core.Sessions
{
    /// <summary>
    /// An identifier class for <see cref="ISession"/> instances.
    /// </summary>
    [Serializable]
    public struct SessionIdentifier : IFormattable, IComparable, IComparable<SessionIdentifier>, IEquatable<SessionIdentifier>
    {
        #region Private Fields

        /// <summary>
        /// The empty session identifier.
        /// </summary>
        public static readonly SessionIdentifier Empty = (SessionIdentifier) Guid.Empty;

        /// <summary>
        /// The actual session identifier in guid form.
        /// </summary>
        private readonly Guid value;

        #endregion
        
        #region Constructors
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionIdentifier" /> class.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        public SessionIdentifier(string guid)
        {
            // Throws for null or malformed text, as the Guid string constructor does.
            this.value = new Guid(guid);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionIdentifier" /> class.
        /// </summary>
        /// <param name="guid">The unique identifier for the session.</param>
        public SessionIdentifier(Guid guid)
        {
            this.value = guid;
        }

        #endregion
        #endregion

        #region Public Static Methods

        /// <summary>
        /// News the identifier.
        /// </summary>
        /// <returns></returns>
        public static SessionIdentifier NewIdentifier()
        {
            // Guid conversions are explicit here, so each identifier is created deliberately.
            return (SessionIdentifier)Guid.NewGuid();
        }

        /// <summary>
        /// Parses the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static SessionIdentifier Parse(string input)
        {
            // Same rules as Guid.Parse: null throws and malformed text throws FormatException.
            return (SessionIdentifier)Guid.Parse(input);
        }

        #endregion

        #region Implementation of IFormattable

        /// <summary>
        /// Returns a <see cref="String" /> that represents this instance.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <returns>
        /// A <see cref="String" /> that represents this instance.
        /// </returns>
        public string ToString(string format)
        {
            // Uses Guid format specifiers.
            return this.value.ToString(format);
        }

        /// <summary>
        /// Returns a <see cref="String" /> that represents this instance.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="formatProvider">The format provider.</param>
        /// <returns>
        /// A <see cref="String" /> that represents this instance.
        /// </returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Forwards format and provider unchanged to Guid.
            return this.value.ToString(format, formatProvider);
        }

        #endregion
        #region Implementation of IComparable

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="obj">The object to compare against.</param>
        public int CompareTo(object obj)
        {
            // Any object of another type, including null, sorts before this identifier.
            if (obj is SessionIdentifier)
            {
                return this.CompareTo((SessionIdentifier) obj);
            }
            return 1;
        }

        #endregion
        #region Implementation of IComparable<in SessionIdentifier>

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The object to compare against.</param>
        public int CompareTo(SessionIdentifier other)
        {
            // Uses Guid ordering.
            return this.value.CompareTo((Guid) other);
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.value.ToString();
        }

        #endregion
        #region Implementation of IEquatable<in SessionIdentifier>

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        public bool Equals(SessionIdentifier other)
        {
            // Equality is by the wrapped GUID value.
            return this.value.Equals((Guid) other);
        }

        #endregion
        #region Identifier Conversions

        /// <summary>
        /// Defines an explicit cast for the specified identifier as a guid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static explicit operator SessionIdentifier(Guid value)
        {
            // Explicit, so a raw Guid must be cast on purpose.
            return new SessionIdentifier(value);
        }

        /// <summary>
        /// Defines an explicit cast for the specified instance to a guid.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns></returns>
        public static explicit operator Guid(SessionIdentifier instance)
        {
            // Explicit unwrap to the raw GUID.
            return instance.value;
        }

        #endregion
        #region Equality

        /// <summary>
        /// Equalses the specified object to this instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        public override bool Equals(object obj)
        {
            // Boxed values of other identifier types never match.
            return obj is SessionIdentifier && Equals((SessionIdentifier) obj);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Delegates to the GUID, so the hash matches equality.
            return this.value.GetHashCode();
        }

        #endregion
        #region Operators

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="identifier1">The identifier1.</param>
        /// <param name="identifier2">The identifier2.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(SessionIdentifier identifier1, SessionIdentifier identifier2)
        {
            // Compares the wrapped GUIDs directly.
            return identifier1.value == identifier2.value;
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="identifier1">The identifier1.</param>
        /// <param name="identifier2">The identifier2.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(SessionIdentifier identifier1, SessionIdentifier identifier2)
        {
            // Defined through == so the two operators stay consistent.
            return !(identifier1 == identifier2);
        }

        #endregion
    }
}
