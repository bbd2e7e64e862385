/*
 * Read-only record of one session event: timestamps and session epoch, display strings, priority,
 * search strings, a definition key, and the raw data strings with their space-joined form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Utilities;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public class SessionEventItem
    {
        /// <summary>
        /// Separator used to join Data into Status.
        /// </summary>
        private const string SingleSpacePadding = " ";

        #region Constructors

        public SessionEventItem(long timeStamp, DateTime sessionEpoch, long uniqueTimeStamp, string displayText, string displayGroup, string displayId,
                                int definitionKey, EventPriority priority, string searchStringDescription, string searchStringId, string searchStringApplicationGroup, IReadOnlyList<string> data)
        {
            TimeStamp = timeStamp;
            SessionEpoch = sessionEpoch;
            // TimeStamp and UniqueTimestamp are stored separately as passed; neither is checked
            // against the other.
            UniqueTimestamp = uniqueTimeStamp;

            DisplayText = displayText;
            DisplayGroup = displayGroup;
            DisplayId = displayId;
            Priority = priority;

            SearchStringDescription = searchStringDescription;
            // Only the id and application group search strings pass through
            // TypeUtilities.SafeIntern; the description and display strings are stored as given.
            SearchStringId = TypeUtilities.SafeIntern(searchStringId);
            SearchStringApplicationGroup = TypeUtilities.SafeIntern(searchStringApplicationGroup);
            DefinitionKey = definitionKey;
            // Status is built once here, e.g. data "12" and "ON" give "12 ON"; a null data list
            // makes string.Join throw ArgumentNullException.
            Status = string.Join(SingleSpacePadding, data);
            Data = data;
        }

        #endregion

        #region Public properties

        public IReadOnlyList<string> Data { get; }

        public int DefinitionKey { get; }

        public string DisplayGroup { get; private set; }

        public string DisplayId { get; private set; }
        public string DisplayText { get; private set; }

        public EventPriority Priority { get; private set; }

        public string SearchStringApplicationGroup { get; private set; }

        public string SearchStringDescription { get; private set; }

        public string SearchStringId { get; private set; }

        public string Status { get; }

        public long TimeStamp { get; private set; }

        public long UniqueTimestamp { get; private set; }

        public DateTime SessionEpoch { get; }

        #endregion
    }
}
