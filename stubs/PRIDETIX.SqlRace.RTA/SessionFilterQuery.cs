// Stands in for the outside library PRIDETIX.SqlRace.RTA (SessionFilterQuery): working replacement.
namespace PRIDETIX.SqlRace.RTA
{
    using System;
    using Newtonsoft.Json;
    using SELNEVO.RTA.API;
    using SELNEVO.RTA.Model.Filters;

    public static class SessionFilterQuery
    {
        /// <summary>The criterion as the service takes it in a session query (JSON).</summary>
        public static string ToQuery(FilterCriterion criterion)
        {
            if (criterion == null)
            {
                throw new ArgumentNullException(nameof(criterion));
            }

            return JsonConvert.SerializeObject(criterion, RTAProtocol.JsonSettings);
        }
    }
}
