using System;

namespace RENVINIX.Atlas.Api.Core
{
    /// <summary>
    /// Interface that ties all the identity bits together
    /// </summary>
    public interface IScopeIdentity
    {
        /// <summary>
        /// Indicates what the type is for this resource. We'll for now use the class name
        /// </summary>
        string TypeName { get; set; }

        /// <summary>
        /// Identity of the resource, based off it's id or type. 
        /// </summary>
        string Identity { get; set; }

        /// <summary>
        /// The parent identity, to track the hierarchy of the resources
        /// </summary>
        string ParentIdentity { get; set; }

        /// <summary>
        /// Tracks scopes being cloned
        /// </summary>
        string ClonedIdentity { get; set; }

        /// <summary>
        /// Unique resource identifier generated when the scope is rendered
        /// </summary>
        Guid Guid { get; }
    }
}
