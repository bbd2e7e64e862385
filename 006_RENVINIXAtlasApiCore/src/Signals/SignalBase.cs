using System;

namespace RENVINIX.Atlas.Api.Core.Signals
{
    /// <summary>
    /// A base signal with no data transfer.
    /// </summary>
    public abstract class SignalBase : ISignal
    {
        #region Public Properties

        /// <summary>
        /// Gets the unique identifier which identifies this signal.
        /// </summary>
        public Guid SignalId => this.GetType().GUID;

        #endregion
    }

    /// <summary>
    /// A base signal implementation.
    /// </summary>
    /// <typeparam name="T">The data type this signal contains.</typeparam>
    public abstract class SignalBase<T> : ISignal<T>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalBase{T}"/> class.
        /// </summary>
        protected SignalBase(T data)
        {
            // Data is fixed at construction, and there is no setter.
            this.Data = data;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the data associated with this signal.
        /// </summary>
        public T Data { get; }

        /// <summary>
        /// Gets the unique identifier which identifies this signal.
        /// </summary>
        public Guid SignalId => this.GetType().GUID;

        #endregion
    }

    /// <summary>
    /// A base signal where the signal is sourced from a speciic instance.
    /// </summary>
    public abstract class SourceSignalBase : ISourceSignal
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceSignalBase" /> class.
        /// </summary>
        /// <param name="sourceId">The unique identifier of the source that is creating this signal.</param>
        protected SourceSignalBase(Guid sourceId)
        {
            // SignalId is left to subclasses. Only the source is captured here.
            this.SourceId = sourceId;
        }

        #endregion
        #region Public Properties
        
        /// <summary>
        /// Gets the unique identifier which identifies this signal which can be uniquely recognised as a signal to pass along to subscribers.
        /// </summary>
        public abstract Guid SignalId { get; }

        /// <summary>
        /// Gets the unique identifier of the source that created this signal.
        /// </summary>
        public Guid SourceId { get; }

        #endregion
    }

    /// <summary>
    /// A base signal where the signal is sourced from a speciic instance.
    /// </summary>
    public abstract class SourceSignalBase<T> : ISourceSignal<T>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalBase{T}" /> class.
        /// </summary>
        /// <param name="sourceId">The unique identifier of the source that is creating this signal.</param>
        /// <param name="data">The data.</param>
        protected SourceSignalBase(Guid sourceId, T data)
        {
            // Both the source and the data are fixed at construction.
            this.SourceId = sourceId;
            this.Data = data;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the data associated with this signal.
        /// </summary>
        public T Data { get; }

        /// <summary>
        /// Gets the unique identifier which identifies this signal.
        /// </summary>
        public virtual Guid SignalId => this.GetType().GUID;
        /// <summary>
        /// Gets the unique identifier of the source that created this signal.
        /// </summary>
        public Guid SourceId { get; }

        #endregion
    }
}
