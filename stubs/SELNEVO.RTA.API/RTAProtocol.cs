// Stands in for the outside library SELNEVO.RTA.API (the service's routes and JSON settings):
// working replacement. The loopback service in stubs/ serves the same routes.
namespace SELNEVO.RTA.API
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Routes, relative to the service URI:
    /// GET v1/info (ServiceInfo);
    /// GET v1/sessions?filter=&amp;group=&amp;sort=&amp;offset=&amp;limit=&amp;types= (SessionsPage; filter is a
    /// FilterCriterion as JSON, sort a comma list of PropertySort texts, types a comma list, limit 0 means no limit);
    /// GET v1/sessions/{identity}?types= (Session, 404 when unknown);
    /// GET v1/metamodel?types= (SessionMetamodel);
    /// GET v1/sessions/{identity}/data (the session's data as the session-data library exports it, 404 when unknown).
    /// A set access token goes as a bearer token.
    /// </summary>
    public static class RTAProtocol
    {
        public const string InfoRoute = "v1/info";
        public const string SessionsRoute = "v1/sessions";
        public const string MetamodelRoute = "v1/metamodel";
        public const string DataSegment = "data";

        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver { NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false } },
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
        };
    }
}
