using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
    /// <summary>
    /// This interface may be used with parameter sets and individual parameters for UI behaviour
    /// </summary>
    public interface IParameterIdentity
    {
        /// <summary>
        /// Shared by parameter sets and single parameters for UI behaviour.
        /// </summary>
        string ApplicationName { get; }

        IReadOnlyList<string> GroupIdentifiers { get; }

        string Identifier { get; }
    }
}
