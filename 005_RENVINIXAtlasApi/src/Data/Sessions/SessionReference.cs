using System;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Contains information about a session reference.
    /// </summary>
    public class SessionReference
    {
        /// <summary>
        /// Indicates if this SessionReference has a session key
        /// </summary>
        public bool HasSessionKey => !SessionKey.Equals(Guid.Empty);

        /// <summary>
        /// Initializes the session reference arguments.
        /// </summary>
        public SessionReference (SessionType sessionType, string sessionReferenceText, long referencePoint,  long referenceTimeBaseStart, long referenceTimeBaseEnd, string sessionLocation, Guid sessionKey)
        {
            // All values are stored as given, with no validation; the reference point and the time
            // base start and end are not checked against each other.
            SessionType = sessionType;
            SessionReferenceText = sessionReferenceText;
            ReferencePoint = referencePoint;
            ReferenceTimeBaseStart = referenceTimeBaseStart;
            ReferenceTimeBaseEnd = referenceTimeBaseEnd;
            SessionLocation = sessionLocation;
            // The key is stored whatever its value; HasSessionKey decides whether it is usable, so
            // callers check that before using SessionKey.
            SessionKey = sessionKey;

        }

        /// <summary>
        /// Gets the reference point in this session.
        /// </summary>
        public long ReferencePoint { get; }

        /// <summary>
        /// Gets the reference timebase end of this session.
        /// </summary>
        public long ReferenceTimeBaseEnd { get; }

        /// <summary>
        /// Gets the reference timebase start of this session.
        /// </summary>
        public long ReferenceTimeBaseStart { get; }

        /// <summary>
        /// Gets the session key of this session reference. Check <see cref="HasSessionKey"/> to see if key is valid before using.
        /// </summary>
        public Guid SessionKey { get; }

        /// <summary>
        /// Gets the connection string, full path or service endpoint of this session.
        /// </summary>
        public string SessionLocation { get; }

        /// <summary>
        /// Gets the token text of this session.
        /// </summary>
        public string SessionReferenceText { get; }

        /// <summary>
        /// Gets the session type of this session.
        /// </summary>
        public SessionType SessionType { get; }

    }
}
