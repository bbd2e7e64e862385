using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.TreeListViewControls
{
    /// <summary>
    /// Some observable collection overloads.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    internal sealed class ObservableCollectionAdv<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Removes the range.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        public void RemoveRange(int index, int count)
        {
            // Throws if a CollectionChanged handler is modifying the collection, as the base
            // methods do.
            CheckReentrancy();

            ((List<T>)Items).RemoveRange(index, count);
            // One Reset replaces a change event per item, so listeners must re-read the whole
            // collection.
            OnReset();
        }

        /// <summary>
        /// Inserts the range.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="collection">The collection.</param>
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            CheckReentrancy();

            ((List<T>)Items).InsertRange(index, collection);
            OnReset();
        }

        /// <summary>
        /// Called when [reset].
        /// </summary>
        private void OnReset()
        {
            OnPropertyChanged("Count");
            // Item[] tells bindings that indexer values changed.
            OnPropertyChanged("Item[]");
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
