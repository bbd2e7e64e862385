using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to filter the <see cref="Data.Sessions.ISession"/> to load.
    /// </summary>
    public sealed class LoadSessionParameters : SignalBase<IList<string>>
    {
        /// <summary>
        /// The list holds the names used to filter which sessions load; it is passed by reference.
        /// </summary>
        public LoadSessionParameters(IList<string> data) : base(data)
        {
        }
    }
}
