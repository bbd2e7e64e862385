// Stands in for the outside library PRIDETIX.SqlRace.RTA (TransientConnectionInformation): working
// replacement. Where sessions fetched from the service are kept on this machine: a private SQLite
// file of the session-data library under the temporary folder.
namespace PRIDETIX.SqlRace.RTA
{
    using System;
    using System.IO;

    public sealed class TransientConnectionInformation
    {
        private TransientConnectionInformation(string filePath)
        {
            this.FilePath = filePath;
        }

        public string FilePath { get; }

        public string ConnectionString => $"DbEngine=SQLite;Data Source={this.FilePath}";

        /// <summary>A new, not yet existing store file of its own.</summary>
        public static TransientConnectionInformation Create()
        {
            var folder = Path.Combine(Path.GetTempPath(), "RemoteSessions");
            Directory.CreateDirectory(folder);
            return new TransientConnectionInformation(Path.Combine(folder, Guid.NewGuid().ToString("N") + ".ssn2"));
        }
    }
}
