using System;
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.Atlas.Api.Core
{
    /// <summary>
    /// A simple generic wrapper that can be used to create wrapped collections from the raw collection that originated from.
    /// </summary>
    /// <typeparam name="TWrapper">The type of the wrapper.</typeparam>
    /// <typeparam name="TWrapped">The type of the wrapped.</typeparam>
    /// <typeparam name="TOriginal">The type of the original.</typeparam>
    public struct TypeWrapperCollection<TWrapper, TWrapped, TOriginal>
        where TWrapper : TypeWrapperBase<TWrapper, TWrapped, TOriginal>, TWrapped, new()
        where TOriginal : class
    {
        #region Private Fields

        /// <summary>
        /// The wrapper instances.
        /// </summary>
        private List<TWrapper> wrappers;

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the instances that represent this collection.
        /// </summary>
        public IReadOnlyList<TOriginal> Instances { get; private set; }

        /// <summary>
        /// Gets the list of wrappers that represent this collection.
        /// </summary>
        public IReadOnlyList<TWrapper> Wrappers => this.wrappers;
        
        #endregion
        #region Public Methods

        /// <summary>
        /// Wraps the specified collection, using the cached wrapper in the wrapper param where it can.
        /// </summary>
        /// <param name="instances">The instances.</param>
        /// <param name="wrapper">The wrapper.</param>
        /// <returns>A list of wrapped objects</returns>
        public static TypeWrapperCollection<TWrapper, TWrapped, TOriginal> ToWrapper(IReadOnlyList<TOriginal> instances, TypeWrapperCollection<TWrapper, TWrapped, TOriginal> wrapper)
        {
            // A null list yields the default collection, with both Instances and Wrappers null.
            if (instances == null)
            {
                return default(TypeWrapperCollection<TWrapper, TWrapped, TOriginal>);
            }
            var invalidate = false;
            // A different list object, missing wrappers or a changed count forces a rebuild, so
            // there is no item-by-item comparison in those cases.
            if (!ReferenceEquals(wrapper.Instances, instances) || wrapper.wrappers == null || wrapper.wrappers.Count != instances.Count)
            {
                invalidate = true;
            }
            else
            {
                // Same list and count: each item is checked by rewrapping it. A wrapper that would
                // be replaced marks the cached collection as stale.
                for (int i = 0; i < instances.Count; i++)
                {
                    // w is a local copy, so rewrapping here does not alter the cached list. The
                    // comparison just below detects any change.
                    TWrapper w = wrapper.wrappers.ElementAtOrDefault(i);
                    TypeWrapperBase<TWrapper, TWrapped, TOriginal>.ToWrapper(instances[i], ref w);
                    if (!ReferenceEquals(wrapper.wrappers[i], w))
                    {
                        invalidate = true;
                        break;
                    }
                }
            }
            // Returning the same struct keeps Wrappers reference-identical for callers that
            // compare by reference.
            if (!invalidate)
            {
                return wrapper;
            }
            return new TypeWrapperCollection<TWrapper, TWrapped, TOriginal>
            {
                Instances = instances,
                wrappers = instances.Select((instance, i) =>
                {
                    // Old wrappers are reused by position wherever they still wrap the same
                    // instance. Only the changed positions allocate new wrappers.
                    TWrapper w = wrapper.wrappers != null && i < wrapper.wrappers.Count ? wrapper.wrappers[i] : default(TWrapper);
                    TypeWrapperBase<TWrapper, TWrapped, TOriginal>.ToWrapper(instance, ref w);
                    return w;
                }).ToList()
            };
        }

        #endregion
    }
}
