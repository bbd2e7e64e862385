namespace RENVINIX.Atlas.Api
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// A list that adds and clears in batches, raising one reset per batch.
    /// </summary>
    public interface IDeferredNotificationObservableCollection<T> : IList<T>, INotifyCollectionChanged
    {
        event EventHandler<EventArgs> Clearing;

        void AddRange(IList<T> list);

        void AddRange(T[] list);

        void AddSorted(T item, IComparer<T> comparer = null);

        void ClearAndAddRange(IEnumerable<T> list);

        void ClearAndAddRange(IList<T> list);

        void ClearAndAddRange(T[] list);

        void ClearRange();

        void ClearRange(IList<int> indexList);
    }
}
