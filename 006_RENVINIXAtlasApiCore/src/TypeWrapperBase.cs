using System.Linq;

namespace RENVINIX.Atlas.Api.Core
{
    /// <summary>
    /// A simple generic wrapper that can be used to create wrapped objects implicitly from that wrapped instance.
    /// </summary>
    /// <typeparam name="TWrapper">The type of the wrapper.</typeparam>
    /// <typeparam name="TWrapped">The type of the wrapped.</typeparam>
    /// <typeparam name="TOriginal">The type of the original.</typeparam>
    public abstract class TypeWrapperBase<TWrapper, TWrapped, TOriginal>
        where TWrapper : TypeWrapperBase<TWrapper, TWrapped, TOriginal>, TWrapped, new()
        where TOriginal : class
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the actual instance of the wrapped object.
        /// </summary>
        public TOriginal Instance { get; set; }

        #endregion
        #region Public Static Methods

        /// <summary>
        /// Creates the wrapped instance, and wraps the wrapped instance passed in.
        /// </summary>
        /// <param name="wrappedInstance">The wrapped instance.</param>
        public static TOriginal FromWrapper(TWrapped wrappedInstance)
        {
            // The cast assumes wrappedInstance is really a TWrapper. Any other TWrapped
            // implementation makes it throw InvalidCastException.
            return ((TWrapper) wrappedInstance).Instance;
        }

        #endregion
        #region Public Static Methods

        /// <summary>
        /// Wraps the specified instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="wrapper">The wrapper to use, if one does not exist, or the instance is not the same, it is replaced.</param>
        /// <returns>The wrapped type.</returns>
        public static TWrapped ToWrapper(TOriginal instance, ref TWrapper wrapper)
        {
            // A null instance clears the cached wrapper and returns null.
            if (instance == null)
            {
                wrapper = default(TWrapper);
            }
            else if (wrapper == null || wrapper.Instance != instance)
            {
                // don't unnecessarily reinstanciate, that's garbage.
                wrapper = new TWrapper
                {
                    Instance = instance
                };
            }
            // The wrapper is reused when it already wraps this exact reference. Only a missing
            // wrapper or a different instance (compared by reference) allocates a new one.
            return (TWrapped) wrapper;
        }

        #endregion
    }
}
