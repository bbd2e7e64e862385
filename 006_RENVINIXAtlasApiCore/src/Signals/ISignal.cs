using System;

namespace RENVINIX.Atlas.Api.Core.Signals
{
    /// <summary>
    /// Marker interface for a signal
    /// </summary>
    public interface ISignal
    {
        /// <summary>
        /// The ID of the signal
        /// </summary>
        public Guid SignalId { get; }
    }

    /// <summary>
    /// Marker interface for a signal with some kind of data contained within it
    /// </summary>
    public interface ISignal<out T> : ISignal
    {
        /// <summary>
        /// The data the signal contains
        /// </summary>
        T Data { get; }
    }

    /// <summary>
    /// Marker interface for a signal emitting from some source
    /// </summary>
    public interface ISourceSignal : ISignal
    {
        /// <summary>
        /// The source of the signal
        /// </summary>
        public Guid SourceId { get; }
    }

    /// <summary>
    /// Marker interface for a signal with data that is emitting from some source
    /// </summary>
    public interface ISourceSignal<out T> : ISignal<T>
    {
        /// <summary>
        /// The source of the signal
        /// </summary>
        public Guid SourceId { get; }
    }
}
