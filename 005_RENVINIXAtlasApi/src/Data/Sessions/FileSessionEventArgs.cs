using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Names a file session by its path and key.
    /// </summary>
    public class FileSessionEventArgs : EventArgs
    {
        public FileSessionEventArgs(string path, SessionKey sessionKey)
        {
            this.Path = path;
            this.SessionKey = sessionKey;
        }

        public string Path { get; }

        public SessionKey SessionKey { get; }
    }
}
