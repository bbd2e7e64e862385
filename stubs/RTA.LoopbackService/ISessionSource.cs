// Part of the loopback stand-in for the remote session service (SELNEVO.RTA.API's server side):
// working replacement.
namespace RTA.LoopbackService
{
    using System.Collections.Generic;
    using System.IO;
    using SELNEVO.RTA.Model;

    /// <summary>Where the loopback service takes its sessions from.</summary>
    public interface ISessionSource
    {
        /// <summary>What the sessions are, for the service's description.</summary>
        string Description { get; }

        /// <summary>Every session the source holds, described as the service model has it.</summary>
        IReadOnlyList<Session> ListSessions();

        /// <summary>The session's data in the session-data library's export form, or null when the source has no such session.</summary>
        Stream OpenSessionData(string identity);
    }
}
