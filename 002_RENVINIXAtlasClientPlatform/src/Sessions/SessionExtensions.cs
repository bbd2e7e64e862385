namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// Collection of extensions methods for data sessions.
    /// </summary>
    public static class SessionExtensions
    {
        /// <summary>
        /// Retrieves the specific data session at a specified timestamp.
        /// </summary>
        /// <param name="compositeSession">The composite session.</param>
        /// <param name="timestamp">The timestamp to examine.</param>
        /// <returns>The <see cref="ISession"/> at the specified timestamp.</returns>
        public static ISession FindSession(this ICompositeSession compositeSession, long timestamp)
        {
            // A null argument gives null rather than throwing.
            if (compositeSession == null)
            {
                return null;
            }

            foreach (var session in compositeSession.Sessions)
            {
                var sessionTimeRance = session.TimeRange;

                // Both ends are inclusive. When ranges touch, for example one ending at 100 and
                // the next starting at 100, the first session in enumeration order wins.
                if (timestamp >= sessionTimeRance.Start && timestamp <= sessionTimeRance.End)
                {
                    return session;
                }
            }

            return null;
        }
    }
}
