using System;

namespace RENVINIX.Atlas.Api.Core.Sessions
{
    /// <summary>
    /// An identifier class for <see cref="ICompositeSessionContainer"/> instances.
    /// </summary>
    [Serializable]
    public struct CompositeSessionContainerIdentifier : IFormattable, IComparable, IComparable<CompositeSessionContainerIdentifier>, IEquatable<CompositeSessionContainerIdentifier>
    {
        #region Private Fields

        /// <summary>
        /// The empty session identifier.
        /// </summary>
        public static readonly CompositeSessionContainerIdentifier Empty = (CompositeSessionContainerIdentifier) Guid.Empty;

        /// <summary>
        /// The actual session identifier in guid form.
        /// </summary>
        private readonly Guid value;

        #endregion
        
        #region Constructors
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeSessionContainerIdentifier" /> class.
        /// </summary>
        /// <param name="guid">The GUID.</param>
        public CompositeSessionContainerIdentifier(string guid)
        {
            // Throws for null or malformed text, as the Guid string constructor does.
            this.value = new Guid(guid);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeSessionContainerIdentifier" /> class.
        /// </summary>
        /// <param name="guid">The unique identifier for the session.</param>
        public CompositeSessionContainerIdentifier(Guid guid)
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
        public static CompositeSessionContainerIdentifier NewIdentifier()
        {
            // Guid conversions on this type are explicit, which keeps a raw Guid from being passed
            // as an identifier by accident.
            return (CompositeSessionContainerIdentifier)Guid.NewGuid();
        }

        /// <summary>
        /// Parses the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static CompositeSessionContainerIdentifier Parse(string input)
        {
            // Same rules as Guid.Parse: null throws ArgumentNullException and bad text throws
            // FormatException.
            return (CompositeSessionContainerIdentifier)Guid.Parse(input);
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
            // Uses Guid format specifiers such as "N", "D", "B" and "P".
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
            if (obj is CompositeSessionContainerIdentifier)
            {
                return this.CompareTo((CompositeSessionContainerIdentifier) obj);
            }
            return 1;
        }

        #endregion
        #region Implementation of IComparable<in CompositeSessionContainerIdentifier>

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The object to compare against.</param>
        public int CompareTo(CompositeSessionContainerIdentifier other)
        {
            // Uses Guid ordering, which compares the GUID's internal fields rather than its string
            // form.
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
        #region Implementation of IEquatable<in CompositeSessionContainerIdentifier>

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        public bool Equals(CompositeSessionContainerIdentifier other)
        {
            // Equal only when the wrapped GUIDs are equal. Empty equals only Empty.
            return this.value.Equals((Guid) other);
        }

        #endregion
        #region Identifier Conversions

        /// <summary>
        /// Defines an explicit cast for the specified identifier as a guid.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static explicit operator CompositeSessionContainerIdentifier(Guid value)
        {
            // Explicit, so a Guid must be cast deliberately to become this identifier type.
            return new CompositeSessionContainerIdentifier(value);
        }

        /// <summary>
        /// Defines an explicit cast for the specified instance to a guid.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns></returns>
        public static explicit operator Guid(CompositeSessionContainerIdentifier instance)
        {
            // Explicit in the other direction as well. Callers must cast to get the raw GUID.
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
            // Boxed values of other identifier types never match, even when they wrap the same
            // GUID.
            return obj is CompositeSessionContainerIdentifier && Equals((CompositeSessionContainerIdentifier) obj);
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
        public static bool operator ==(CompositeSessionContainerIdentifier identifier1, CompositeSessionContainerIdentifier identifier2)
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
        public static bool operator !=(CompositeSessionContainerIdentifier identifier1, CompositeSessionContainerIdentifier identifier2)
        {
            // Defined through == so the two operators can never disagree.
            return !(identifier1 == identifier2);
        }

        #endregion
    }
}
