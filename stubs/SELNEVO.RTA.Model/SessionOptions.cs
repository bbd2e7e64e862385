// Stands in for the outside library SELNEVO.RTA.Model (SessionOptions): working replacement.
namespace SELNEVO.RTA.Model
{
    using System.Collections.Generic;

    /// <summary>Narrows a request to the sessions of the given types; null or empty means all types.</summary>
    public sealed class SessionOptions
    {
        public IList<string> Types { get; set; } = new List<string>();
    }
}
