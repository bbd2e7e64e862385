/*
 * Pairs a session request type with an untyped request object; both are fixed at construction and
 * are read-only.
 */
namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal class SessionActionRequest
    {
        public SessionActionRequest(SessionRequestType sessionRequestType, object request)
        {
            SessionRequestType = sessionRequestType;
            Request = request;
        }

        public SessionRequestType SessionRequestType { get; }

        public object Request { get; }
    }
}
