/*
 * Wraps a SqlRace session data item as a read-only ISessionDataItem, copying its Name and Value
 * once at construction, so later reassignments on the source are not seen.
 */
namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    using Api.Data.Sessions;
    using MESL.SqlRace.Domain;

    internal sealed class SessionDataItemAdapter : ISessionDataItem
    {
        public SessionDataItemAdapter(SessionDataItem sessionDataItem)
        {
            Name = sessionDataItem.Name;
            Value = sessionDataItem.Value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
