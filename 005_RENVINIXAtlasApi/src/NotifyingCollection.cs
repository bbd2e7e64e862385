using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// An observable list behind <see cref="INotifyingCollection{T}"/>.
    /// </summary>
    public class NotifyingCollection<T> : ObservableCollection<T>, INotifyingCollection<T>
    {
        public NotifyingCollection()
        {
        }

        public NotifyingCollection(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}
