// Stands in for the outside library PRIDETIX.SqlRace.RTA (the client session of a session opened
// from the service): working replacement. The session came whole, with its configuration and the
// data of all its parameters, so nothing is left to wait for.
namespace PRIDETIX.SqlRace.RTA
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using MESL.SqlRace.Domain;

    internal sealed class RTAClientSession : IRTAClientSession
    {
        private readonly IClientSession clientSession;

        public RTAClientSession(IClientSession clientSession)
        {
            this.clientSession = clientSession ?? throw new ArgumentNullException(nameof(clientSession));
        }

        public Session Session => this.clientSession.Session;

        public Task ResolveParametersAsync(IList<string> parameterIdentifiers) => Task.CompletedTask;

        public Task WaitForConfiguration() => Task.CompletedTask;

        public void Close() => this.clientSession.Close();

        public void Dispose() => this.clientSession.Dispose();
    }
}
