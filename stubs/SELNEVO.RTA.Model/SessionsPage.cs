// Stands in for the outside library SELNEVO.RTA.Model (a page of query results): working replacement.
namespace SELNEVO.RTA.Model
{
    using System.Collections.Generic;

    public sealed class SessionsPage
    {
        public IList<Session> Sessions { get; set; } = new List<Session>();
    }
}
