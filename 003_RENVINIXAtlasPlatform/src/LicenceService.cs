/*
 * Exposes licence details by passing each call straight to the static Core class of the SqlRace
 * domain library, and wraps the consortium objects it returns in adapters.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Platform.Data.Adapters;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform
{
    public class LicenceService : ILicenceService
    {
        public string LicenceOwnerName => MESL.SqlRace.Domain.Core.LicenceOwnerName;
        public string LicenceProgramName => MESL.SqlRace.Domain.Core.LicenceProgramName;

        public bool ValidateLicenceOption(string licenceOptionName)
        {
            return MESL.SqlRace.Domain.Core.ValidateLicenceOption(licenceOptionName);
        }

        public IList<IConsortium> GetLicenceConsortiums()
        {
            // Each domain consortium gets its own ConsortiumAdapter, and ToList copies the
            // results, so callers get a new list on every call.
            return MESL.SqlRace.Domain.Core.GetLicenceConsortiiums().Select(consortium => new ConsortiumAdapter(consortium)).Cast<IConsortium>().ToList();
        }
    }
}
