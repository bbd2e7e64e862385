/*
 * Classifies SessionState values as live or not live.
 */
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Extensions
{
    public static class SessionStateExtensions
    {
        /// <summary>
        /// Determines whether a session is live based on its state
        /// </summary>
        public static bool IsLive(this SessionState state)
        {
            // Only Connecting and Connected are live; every other value, including undefined ones,
            // falls through to false.
            switch (state)
            {
                case SessionState.Connecting:
                case SessionState.Connected:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsNotLive(this SessionState state)
        {
            return !state.IsLive();
        }
    }
}
