using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// Output data and values are indexed by the positions given in OutputParameterIndexes.
    /// </summary>
    public interface IFunctionOutput
    {
        /// <summary>Gets the output parameter indexes.</summary>
        /// <value>The output parameter indexes.</value>
        IReadOnlyDictionary<string, int> OutputParameterIndexes { get; }

        /// <summary>Gets the output parameters data.</summary>
        /// <value>The output parameters data.</value>
        IReadOnlyList<IOutputData> OutputParametersData { get; }

        /// <summary>Gets the output parameters values.</summary>
        /// <value>The output parameters values.</value>
        IReadOnlyList<double[]> OutputParametersValues { get; }
    }
}
