using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data
{
    /// <summary>
    /// Definitions (events, errors) grouped by application group.
    /// </summary>
    public interface IDefinitionProvider
    {
        IReadOnlyList<string> GetAllIdsForApplicationGroup(string applicationGroup);
    }
}
