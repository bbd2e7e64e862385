using SELNEVO.Core;

using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Functions
{
    /// <summary>
    /// One timestamp and status array shared by all inputs; Values holds one array per input.
    /// </summary>
    public interface IFunctionInput
    {
        /// <summary>Gets the input parameter indexes.</summary>
        /// <value>The input parameter indexes.</value>
        IReadOnlyDictionary<string, int> InputParameterIndexes { get; }

        /// <summary>Gets the statuses.</summary>
        /// <value>The statuses.</value>
        DataStatusType[] Statuses { get; }

        /// <summary>Gets the timestamps.</summary>
        /// <value>The timestamps.</value>
        long[] Timestamps { get; }

        /// <summary>Gets the values.</summary>
        /// <value>The values.</value>
        IReadOnlyList<double[]> Values { get; }
    }
}
