namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    using System;
    using RENVINIX.Atlas.Api.Data.Sessions;
    using MESL.SqlRace.Domain.SessionProcessing;

    internal static class ProgressSessionProcessingStatusUpdateExtensions
    {
        /// <summary>
        /// The session-data library's progress sink behind the wrapper, which reports through the
        /// wrapper's own status events.
        /// </summary>
        public static IProgress<SessionProcessingStatusUpdate> ToInternal(this IProgressSessionProcessingStatusUpdate wrapper)
            => wrapper.ToInternal<IProgressSessionProcessingStatusUpdate, ProgressSessionProcessingStatusUpdate, IProgress<SessionProcessingStatusUpdate>>();
    }
}
