// Working replacement for the session-data library: the item collections a session holds.
namespace MESL.SqlRace.Domain.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>A thread-safe list that tells its owner when it changes.</summary>
    public class ItemCollection<T> : IList<T>
    {
        private readonly List<T> items = new List<T>();

        internal event Action<T> ItemAdded;

        internal event Action<T> ItemRemoved;

        protected object SyncRoot { get; } = new object();

        public int Count
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.items.Count;
                }
            }
        }

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.items[index];
                }
            }

            set
            {
                T old;
                lock (this.SyncRoot)
                {
                    old = this.items[index];
                    this.items[index] = value;
                }

                this.ItemRemoved?.Invoke(old);
                this.ItemAdded?.Invoke(value);
            }
        }

        public virtual void Add(T item)
        {
            lock (this.SyncRoot)
            {
                this.items.Add(item);
            }

            this.ItemAdded?.Invoke(item);
        }

        /// <summary>Replaces the items matching <paramref name="match"/> by <paramref name="item"/>, or adds it when none match.</summary>
        public virtual void Overwrite(T item, Func<T, bool> match)
        {
            List<T> removed;
            lock (this.SyncRoot)
            {
                removed = this.items.Where(match).ToList();
                foreach (var old in removed)
                {
                    this.items.Remove(old);
                }
            }

            foreach (var old in removed)
            {
                this.ItemRemoved?.Invoke(old);
            }

            this.Add(item);
        }

        public bool Remove(T item)
        {
            bool removed;
            lock (this.SyncRoot)
            {
                removed = this.items.Remove(item);
            }

            if (removed)
            {
                this.ItemRemoved?.Invoke(item);
            }

            return removed;
        }

        public void Clear()
        {
            List<T> removed;
            lock (this.SyncRoot)
            {
                removed = this.items.ToList();
                this.items.Clear();
            }

            foreach (var old in removed)
            {
                this.ItemRemoved?.Invoke(old);
            }
        }

        public bool Contains(T item)
        {
            lock (this.SyncRoot)
            {
                return this.items.Contains(item);
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (this.SyncRoot)
            {
                this.items.CopyTo(array, arrayIndex);
            }
        }

        public int IndexOf(T item)
        {
            lock (this.SyncRoot)
            {
                return this.items.IndexOf(item);
            }
        }

        public void Insert(int index, T item)
        {
            lock (this.SyncRoot)
            {
                this.items.Insert(index, item);
            }

            this.ItemAdded?.Invoke(item);
        }

        public void RemoveAt(int index)
        {
            T old;
            lock (this.SyncRoot)
            {
                old = this.items[index];
                this.items.RemoveAt(index);
            }

            this.ItemRemoved?.Invoke(old);
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> snapshot;
            lock (this.SyncRoot)
            {
                snapshot = this.items.ToList();
            }

            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        /// <summary>Fills the collection from storage without raising change events.</summary>
        internal void Load(IEnumerable<T> stored)
        {
            lock (this.SyncRoot)
            {
                this.items.Clear();
                this.items.AddRange(stored);
            }
        }
    }

    public interface ILapCollection : IList<Lap>
    {
        Lap FastestLap { get; }

        void Overwrite(Lap lap, Func<Lap, bool> match);
    }

    /// <summary>The laps of a session, kept in start time order; each new lap closes the one before it, which ends just before it starts.</summary>
    public class LapCollection : ItemCollection<Lap>, ILapCollection
    {
        public Lap FastestLap
        {
            get
            {
                return this.Where(l => l.CountForFastestLap && l.LapTime.HasValue && l.LapTime > 0)
                           .OrderBy(l => l.LapTime)
                           .FirstOrDefault();
            }
        }

        /// <summary>Replaces the matching lap; the new lap keeps the id of the lap it replaces.</summary>
        public override void Overwrite(Lap item, Func<Lap, bool> match)
        {
            var replaced = this.FirstOrDefault(match);
            if (replaced != null)
            {
                item.LapId = replaced.LapId;
            }

            base.Overwrite(item, match);
        }

        public override void Add(Lap item)
        {
            Lap previous = this.Where(l => l.StartTime < item.StartTime).OrderBy(l => l.StartTime).LastOrDefault();
            if (previous != null && (!previous.EndTime.HasValue || previous.EndTime >= item.StartTime))
            {
                previous.EndTime = item.StartTime - 1;
            }

            lock (this.SyncRoot)
            {
                if (this.Any(l => l.LapId == item.LapId && !ReferenceEquals(l, item)))
                {
                    item.LapId = this.Max(l => l.LapId) + 1;
                }

                var index = 0;
                while (index < base.Count && base[index].StartTime <= item.StartTime)
                {
                    index++;
                }

                base.Insert(index, item);
            }
        }
    }
}
