using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data
{
    /// <summary>
    /// Defines event arguments for data returned in response to a query.
    /// </summary>
    public class DataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// Results are keyed by composite session key, with each key holding its list of results.
        /// </summary>
        public DataResultsEventArgs(IDictionary<CompositeSessionKey, IList<IDataResult>> results)
        {
            this.Results = results;
        }

        public IDictionary<CompositeSessionKey, IList<IDataResult>> Results { get; private set; }
    }
}
