namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    using AtlasSessionState = RENVINIX.Atlas.Api.Data.Sessions.SessionState;
    using SqlRaceSessionState = MESL.SqlRace.Domain.SessionState;

    internal static class SessionStateExtensions
    {
        /// <summary>
        /// The client's state of a session-data library state. As for service sessions, one not
        /// started yet counts as live like one that is open or recording, and an interrupted
        /// recording is orphaned.
        /// </summary>
        public static AtlasSessionState ToAtlasSessionState(this SqlRaceSessionState state)
        {
            switch (state)
            {
                case SqlRaceSessionState.Live:
                case SqlRaceSessionState.Open:
                case SqlRaceSessionState.Recording:
                case SqlRaceSessionState.NotStarted:
                    return AtlasSessionState.Live;
                case SqlRaceSessionState.Historical:
                    return AtlasSessionState.Historical;
                case SqlRaceSessionState.RecordingInterrupted:
                    return AtlasSessionState.Orphaned;
                case SqlRaceSessionState.Failed:
                    return AtlasSessionState.Failed;
                default:
                    return AtlasSessionState.Unknown;
            }
        }
    }
}
