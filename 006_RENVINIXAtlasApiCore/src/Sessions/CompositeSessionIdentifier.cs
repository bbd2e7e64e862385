using System;

namespace RENVINIX.Atlas.Api.Core.Sessions
{
    /// <summary>
    /// An identifier class for <see cref="ICompositeSession"/> instances.
    /// </summary>
    [Serializable]
    public struct CompositeSessionIdentifier : IFormattable, IComparable, IComparable<CompositeSessionIdentifier>, IEquatable<CompositeSessionIdentifier>
    {
        #region Private Fields

        /// <summary>
        /// The empty session identifier.
        /// </summary>
        public static readonly CompositeSessionIdentifier Empty = (CompositeSessionIdentifier) Guid.Empty;

        /// <summary>
        /// The actual session identifier in guid form.
        /// </summary>
        private readonly Guid value;

        #endregion
        
        #region Constructors
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeSessionIdentifier" /> class.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        public CompositeSessionIdentifier(string guid)
        {
            // Throws for null or malformed text, as the Guid string constructor does.
            this.value = new Guid(guid);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeSessionIdentifier" /> class.
        /// </summary>
        /// <param name="guid">The unique identifier for the session.</param>
        public CompositeSessionIdentifier(Guid guid)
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
        public static CompositeSessionIdentifier NewIdentifier()
        {
            // Uses the implicit conversion from Guid declared below.
            return (CompositeSessionIdentifier)Guid.NewGuid();
        }

        /// <summary>
        /// Parses the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static CompositeSessionIdentifier Parse(string input)
        {
            // Same rules as Guid.Parse: null throws and malformed text throws FormatException.
            return (CompositeSessionIdentifier)Guid.Parse(input);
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
            if (obj is CompositeSessionIdentifier)
            {
                return this.CompareTo((CompositeSessionIdentifier) obj);
            }
            return 1;
        }

        #endregion
        #region Implementation of IComparable<in CompositeSessionIdentifier>

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The object to compare against.</param>
        public int CompareTo(CompositeSessionIdentifier other)
        {
            // other becomes a Guid through the implicit conversion, so this uses Guid ordering.
            return this.value.CompareTo(other);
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
        #region Implementation of IEquatable<in CompositeSessionIdentifier>

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        public bool Equals(CompositeSessionIdentifier other)
        {
            // other is implicitly converted to Guid, so equality is by GUID value.
            return this.value.Equals(other);
        }

        #endregion
        #region Identifier Conversions

        /// <summary>
        /// Defines an implicit cast for the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator CompositeSessionIdentifier(Guid value)
        {
            // Implicit in this type, unlike the other identifier types, so a bare Guid is accepted
            // wherever this identifier is expected.
            return new CompositeSessionIdentifier(value);
        }

        /// <summary>
        /// Defines an implicit cast for the specified instance to a guid.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns></returns>
        public static implicit operator Guid(CompositeSessionIdentifier instance)
        {
            // Implicit, so this identifier can be passed anywhere a Guid is expected.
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
            return obj is CompositeSessionIdentifier && Equals((CompositeSessionIdentifier) obj);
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
        public static bool operator ==(CompositeSessionIdentifier identifier1, CompositeSessionIdentifier identifier2)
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
        public static bool operator !=(CompositeSessionIdentifier identifier1, CompositeSessionIdentifier identifier2)
        {
            // Defined through == so the two operators stay consistent.
            return !(identifier1 == identifier2);
        }

        #endregion
    }
}
