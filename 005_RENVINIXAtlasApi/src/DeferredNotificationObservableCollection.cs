namespace RENVINIX.Atlas.Api
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using SELNEVO.Core;

    /// <summary>
    /// A deferred notification ObservableCollection implementation.
    /// Written and tested for tens of thousands of elements.
    /// </summary>
    public sealed class DeferredNotificationObservableCollection<T> : ObservableCollection<T>, IDeferredNotificationObservableCollection<T>
    {
        /// <summary>
        /// Whether the collection change notifications are suppressed or not.
        /// </summary>
        private bool suppressNotification;

        /// <summary>
        /// Initializes a new instance of the DeferredObservableCollection class with default state.
        /// </summary>
        public DeferredNotificationObservableCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeferredObservableCollection class with the input collection as its content.
        /// </summary>
        /// <param name="collection">The collection from which the elements are copied.</param>
        public DeferredNotificationObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Event to get notified whenever this collection got cleared out.
        /// </summary>
        public event EventHandler<EventArgs> Clearing;

        /// <summary>
        /// Add a list of elements to the collection with only firing the reset event.
        /// Use this method if you want to populate the collection in a silent way.
        /// </summary>
        /// <param name="list">The list of elements you want to add to the collection.</param>
        public void AddRange(IList<T> list)
        {
            this.AddRangeInternal(list);
        }

        /// <summary>
        /// Add an array of elements to the collection with only firing the reset event.
        /// Use this method if you want to populate the collection in a silent way.
        /// </summary>
        /// <param name="list">The array of elements you want to add to the collection.</param>
        public void AddRange(T[] list)
        {
            this.AddRangeInternal(list);
        }

        /// <summary>
        /// Add an element to the collection based on the supplyed comparer for sort order.
        /// </summary>
        /// <param name="item">The element to be inserted.</param>
        /// <param name="comparer">The comparer to insert with.</param>
        public void AddSorted(T item, IComparer<T> comparer = null)
        {
            if (comparer == null)
            {
                comparer = Comparer<T>.Default;
            }

            // Items is the List<T> created by the base constructors, so the cast holds.
            // BinarySearch assumes the collection is already sorted by comparer.
            var index = ((List<T>)this.Items).BinarySearch(item, comparer);
            if (index >= 0)
            {
                // An equal item exists. Insert goes through InsertItem, raises its own Add
                // notification, and places the new item before the match.
                this.Insert(index, item);
            }
            else
            {
                // The bitwise complement gives the insertion point; for example, -3 becomes 2.
                index = ~index;
                if (index == this.Items.Count)
                {
                    // Writing to Items bypasses InsertItem, so the Add notification below is
                    // raised by hand.
                    this.Items.Add(item);
                }
                else
                {
                    this.Items.Insert(index, item);
                }
                
                // The index reported is where the item now sits.
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            }
        }

        /// <summary>
        /// Clear the collection and add a list of elements to the collection with only firing the reset event.
        /// Use this method if you want to modify the collection in a silent way.
        /// </summary>
        /// <param name="list">The list of elements you want to add to the collection.</param>
        public void ClearAndAddRange(IEnumerable<T> list)
        {
            this.ClearAndAddRangeInternal(list);
        }

        /// <summary>
        /// Clear the collection and add a list of elements to the collection with only firing the reset event.
        /// Use this method if you want to modify the collection in a silent way.
        /// </summary>
        /// <param name="list">The list of elements you want to add to the collection.</param>
        public void ClearAndAddRange(IList<T> list)
        {
            this.ClearAndAddRangeInternal(list);
        }

        /// <summary>
        /// Clear the collection and add a list of elements to the collection with only firing the reset event.
        /// Use this method if you want to modify the collection in a silent way.
        /// </summary>
        /// <param name="list">The list of elements you want to add to the collection.</param>
        public void ClearAndAddRange(T[] list)
        {
            this.ClearAndAddRangeInternal(list);
        }

        /// <summary>
        /// Clear the collection of elements with only firing the reset event.
        /// Use this method if you want to remove all the elements in a silent way.
        /// </summary>
        public void ClearRange()
        {
            // Clear still calls ClearItems, so Clearing fires. Only CollectionChanged is held back
            // until the Reset below.
            this.suppressNotification = true;
            this.Clear();
            this.suppressNotification = false;

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Clear the collection of a list of elements with only firing the reset event.
        /// Use this method if you want to remove a subset of the elements in a silent way.
        /// </summary>
        /// <param name="indexList">The list of indexes that needed to be removed, must be sorted in asending order, no duplicates.</param>
        public void ClearRange(IList<int> indexList)
        {
            this.suppressNotification = true;

            // Removing from the highest index down keeps the remaining indexes valid. For [1,3],
            // index 3 goes first, so 1 still points at the same item.
            var distinctIndexList = indexList.Distinct().OrderByDescending(i => i).ToList();

            foreach (var i in distinctIndexList)
            {
                this.RemoveAt(i);
            }

            this.suppressNotification = false;

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Clears the collection and invokes the cleared event.
        /// </summary>
        protected override void ClearItems()
        {
            // Clearing is raised before base.ClearItems, so handlers still see the old items.
            if (this.Clearing != null)
            {
                this.Clearing(this, EventArgs.Empty);
            }

            base.ClearItems();
        }

        /// <summary>
        /// Override the implicity called notify event of base class.
        /// </summary>
        /// <param name="eventArgs">Only firing events if not suppressed.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            // Every CollectionChanged event passes through here, so the flag mutes them.
            // PropertyChanged for Count and Item[] uses a separate path and still fires.
            if (!this.suppressNotification)
            {
                base.OnCollectionChanged(eventArgs);
            }
        }

        /// <summary>
        /// Add a list of items into the collection.
        /// </summary>
        /// <param name="list">The list of items to add.</param>
        private void AddRangeInternal(IEnumerable<T> list)
        {
            // The null check runs before the flag is set, so a null argument leaves notifications
            // enabled.
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            // Each Add still runs InsertItem, but its event is held back, and one Reset replaces
            // them all.
            this.suppressNotification = true;
            
            foreach (T item in list)
            {
                this.Add(item);
            }

            this.suppressNotification = false;

            // Reset is raised even when list was empty.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Clear and add a list of items into the collection.
        /// </summary>
        /// <param name="list">The list of items to add.</param>
        private void ClearAndAddRangeInternal(IEnumerable<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            this.suppressNotification = true;

            // Clear and refill share one suppression window, so CollectionChanged listeners see a
            // single Reset and never the empty state in between.
            this.Clear();

            foreach (T item in list)
            {
                this.Add(item);
            }

            this.suppressNotification = false;

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
