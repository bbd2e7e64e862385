using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides a session load request type of File.
    /// </summary>
    public sealed class FileSessionLoadRequestContext : ISessionLoadRequestContext
    {
        /// <summary>
        /// Intitializes the context.
        /// </summary>
        /// <param name="path">The path to the primary file of a session.</param>        
        /// <param name="associateSessionPaths">The paths of the associated sessions.</param>
        public FileSessionLoadRequestContext(string path,
                                             IEnumerable<string> associateSessionPaths = null)
        {
            Path = path;
            // A null list becomes an empty sequence, so AssociateSessionPaths is never null. A
            // supplied list is kept as given, without copying, and Path is not checked.
            AssociateSessionPaths = associateSessionPaths ?? Enumerable.Empty<string>();
        }

        /// <summary>
        /// The associate session paths associated with this request.
        /// </summary>
        public IEnumerable<string> AssociateSessionPaths { get; private set; }

        /// <summary>
        /// The path to the session file to load.
        /// </summary>
        public string Path { get; private set; }
    }
}
