using System;
using System.Diagnostics;

namespace RENVINIX.Atlas.Api.Core
{
    /// <summary>
    /// Defines a scope identity helper which contains properties required to uniquely identify an instance.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("ScopeIdentity: {Identity}")]
    public class ScopeIdentity : IScopeIdentity
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeIdentity"/> class.
        /// </summary>
        public ScopeIdentity(string identity)
        {
            // A new GUID is made for every instance, including each one built by the chaining
            // constructors. Two identities built from the same strings therefore never compare
            // equal.
            this.Guid = global::System.Guid.NewGuid();
            this.Identity = identity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeIdentity"/> class.
        /// </summary>
        public ScopeIdentity(string identity, string parentIdentity) : this(identity)
        {
            // Runs after the single-argument constructor, so Guid and Identity are already set.
            this.ParentIdentity = parentIdentity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeIdentity"/> class.
        /// </summary>
        public ScopeIdentity(string identity, string parentIdentity, string clonedIdentity) : this(identity, parentIdentity)
        {
            this.ClonedIdentity = clonedIdentity;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeIdentity"/> class.
        /// </summary>
        public ScopeIdentity(IScopeIdentity scopeIdentity, string newParentIdentity) : this(scopeIdentity.Identity, newParentIdentity)
        {
            // Copies the identity string and type name but not the GUID or ClonedIdentity. The new
            // instance is a distinct scope under the new parent.
            this.TypeName = scopeIdentity.TypeName;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the cloned identity.
        /// </summary>
        public string ClonedIdentity { get; set; }
        
        /// <summary>
        /// Gets the GUID this instance uses to uniquely identifier the instance.
        /// </summary>
        public Guid Guid { get; }

        /// <summary>
        /// Gets or sets the identifier for the managed instance.
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the identifier for the parent scope reference.
        /// </summary>
        public string ParentIdentity { get; set; }

        /// <summary>
        /// Gets or sets the name of the type for the managed instance.
        /// </summary>
        public string TypeName { get; set; }

        #endregion
        #region Object Overrides
        
        /// <summary>
        /// Compares the specified object with this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var content = obj as IScopeIdentity;
            if (content != null)
            {
                // Equality uses only the GUID, so matching identity strings do not make two scopes
                // equal.
                return this.Guid.Equals(content.Guid);
            }
            return false;
        }

        /// <summary>
        /// Gets the hash code for this scope instance.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the GUID that Equals compares, so changing Identity or ParentIdentity
                // while the instance is a dictionary key or set member keeps its hash.
                return this.Guid.GetHashCode();
            }
        }

        #endregion
    }
}
