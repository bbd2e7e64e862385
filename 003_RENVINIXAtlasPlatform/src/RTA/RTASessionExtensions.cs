/*
 * Derives Atlas-side values from an RTA session. It produces a deterministic session key from the
 * session identity and maps the RTA recording state onto the Atlas session state.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;
using SELNEVO.RTA.Model;
using System;
using System.Security.Cryptography;
using System.Text;
using SessionState = RENVINIX.Atlas.Api.Data.Sessions.SessionState;

namespace RENVINIX.Atlas.Platform.RTA
{
    internal static class RTASessionExtensions
    {
        /// <summary>
        /// The encoder is created without a byte-order mark, so the hashed bytes are just the
        /// encoded identity.
        /// </summary>
        private static readonly UTF8Encoding UTF8Encoding = new(encoderShouldEmitUTF8Identifier: false);

        /// <summary>
        /// Hashes the identity with SHA-1 and keeps the first 16 of its 20 bytes as a Guid. The
        /// same identity therefore always gives the same key.
        /// </summary>
        public static SessionKey GenerateSessionKey(this Session session)
        {
            var bytes = UTF8Encoding.GetBytes(session.Identity);
            using var sha1 = SHA1.Create();
            var hash = sha1.ComputeHash(bytes);
            var guidBytes = new byte[16];
            Array.Copy(hash, guidBytes, guidBytes.Length);
            return new SessionKey(new Guid(guidBytes));
        }

        public static SessionState GetAtlasSessionState(this Session session)
        {
            // NotStarted and Recording both count as Active. Any state not listed here maps to
            // Unknown.
            switch (session.State)
            {
                case SELNEVO.RTA.Model.SessionState.NotStarted:
                case SELNEVO.RTA.Model.SessionState.Recording:
                    return SessionState.Active;
                case SELNEVO.RTA.Model.SessionState.RecordingComplete:
                    return SessionState.Completed;
                case SELNEVO.RTA.Model.SessionState.RecordingInterrupted:
                    return SessionState.Orphaned;
                default:
                    return SessionState.Unknown;
            }
        }
    }
}
