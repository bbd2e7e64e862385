using RENVINIX.Atlas.Client.Platform.Data;
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// A container of a composite sessionss
    /// </summary>
    public interface ICompositeSessionContainer
    {
        /// <summary>
        /// Gets the composite sessions in the container
        /// </summary>
        IEnumerable<ICompositeSession> CompositeSessions { get; }

        /// <summary>
        /// Gets whether the primary composite session is availble
        /// </summary>
        bool IsPrimaryCompositeSessionAvailable { get; }

        /// <summary>
        /// Gets the key
        /// </summary>
        CompositeSessionContainerKey Key { get; }

        /// <summary>
        /// Gets the name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the panning state of the container
        /// </summary>
        PanningState PanningState { get; }
    }
}
