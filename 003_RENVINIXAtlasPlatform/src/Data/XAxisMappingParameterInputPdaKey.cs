/*
 * Builds a key from a session key and a parameter alias, with value equality and a matching hash,
 * so that each session and alias pair has one PDA entry.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data
{
    /// <summary>
    /// Key to hash the session and parameter set to make sure each one has a unique instance of the PDA
    /// </summary>
    internal sealed class XAxisMappingParameterInputPdaKey
    {
        private readonly string parameterAlias;

        private readonly CompositeSessionKey compositeSessionKey;

        public XAxisMappingParameterInputPdaKey(CompositeSessionKey compositeSessionKey, string parameterAlias)
        {
            this.compositeSessionKey = compositeSessionKey;
            this.parameterAlias = parameterAlias;
        }

        /// <summary>
        /// Only an object of exactly this type can be equal; for one, both the session key and the
        /// alias are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((XAxisMappingParameterInputPdaKey)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR keeps swapped or similar parts from collapsing to
            // the same hash.
            return (compositeSessionKey.GetHashCode() * 397) ^ (parameterAlias.GetHashCode());
        }

        private bool Equals(XAxisMappingParameterInputPdaKey other)
        {
            // string.Equals compares the aliases by ordinal value, not by reference.
            return compositeSessionKey.Equals(other.compositeSessionKey) &&
                   string.Equals(parameterAlias, other.parameterAlias);
        }
    }
}
