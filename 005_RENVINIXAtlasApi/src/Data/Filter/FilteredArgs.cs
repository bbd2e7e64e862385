using System;

namespace RENVINIX.Atlas.Api.Data.Filter
{
    /// <summary>
    /// Event Args used for <see cref="AtlasFilterEvent"/>.
    /// </summary>
    public class FilteredArgs : EventArgs
    {
        /// <summary>
        /// FilteredArgs constructor.
        /// </summary>
        public FilteredArgs(string filterId)
        {
            // Stored as given, with no null or empty check.
            FilterId = filterId;
        }

        /// <summary>
        /// Property for id.
        /// </summary>
        public string FilterId { get; private set; }
    }
}
