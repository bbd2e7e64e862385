using System.Collections.Generic;
using System.Collections.Specialized;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A list that reports its changes.
    /// </summary>
    public interface INotifyingCollection<T> : IList<T>, INotifyCollectionChanged
    {
    }
}
