/*
 * Signal whose payload is a list of IParameter objects, given unchanged to SignalBase; the class
 * is not sealed, so it can be subclassed.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// A parameter set was added.
    /// </summary>
    public class ParametersAdded : SignalBase<IList<IParameter>>
    {
        public ParametersAdded(IList<IParameter> data) : base(data)
        {
        }
    }
}
