using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Fires when a merge has incoming parameter sets.
    /// </summary>
    public class ParametersAdding : SignalBase<IEnumerable<IParameterSet>>
    {
        /// <summary>
        /// Sent before the sets are merged; an enumerable may be lazy, so enumerate it once.
        /// </summary>
        public ParametersAdding(IEnumerable<IParameterSet> parameterSets) : base(parameterSets)
        {
        }
    }
}
