// Stands in for the outside library PRIDETIX.SqlRace.RTA (IRTAClientSession): working replacement.
namespace PRIDETIX.SqlRace.RTA
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using MESL.SqlRace.Domain;

    /// <summary>A session opened from the service, as a session-data library client session.</summary>
    public interface IRTAClientSession : IClientSession
    {
        /// <summary>Makes the data of these parameters available in the session.</summary>
        Task ResolveParametersAsync(IList<string> parameterIdentifiers);

        /// <summary>Completes once the session's configuration is available.</summary>
        Task WaitForConfiguration();
    }
}
