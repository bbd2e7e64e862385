using System;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    /// <summary>
    /// Carries the append batch id on load targets so loads from one append operation can be
    /// grouped.
    /// </summary>
    public interface IAppendLoadTarget
    {
        /// <summary>
        /// Set when an append load request is coming from a File - Open with Append operation. Cleared loading the session,
        /// so a subsequent request from the JSON config for the new session doesn't think it's from the same append op.
        /// </summary>
        Guid AppendBatchIdentifier { get; set; }
    }
}
