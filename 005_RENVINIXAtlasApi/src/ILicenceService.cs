using System.Collections.Generic;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Licence queries: owner, program, licensed options and consortiums.
    /// </summary>
    public interface ILicenceService
    {
        string LicenceOwnerName { get; }

        string LicenceProgramName { get; }

        bool ValidateLicenceOption(string licenceOptionName);

        IList<IConsortium> GetLicenceConsortiums();
    }
}
