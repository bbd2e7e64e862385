using System;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.DataSource;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies when the state of a data source has changed.
    /// </summary>
    public class DataSourceStateChanged : SignalBase<DataSourceStatusChangeArg>
    {
        /// <summary>
        /// Sent with the source's runtime Type and name, so receivers can tell apart several
        /// sources of one kind.
        /// </summary>
        public DataSourceStateChanged(DataSourceStatusChangeArg data) : base(data)
        {

        }
    }

    /// <summary>
    /// Defines a bundle of details about a data source state change.
    /// </summary>
    public sealed class DataSourceStatusChangeArg
    {
        /// <summary>
        /// Instantiates a new <see cref="DataSourceStatusChangeArg"/>.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> of the data source whose state changed.</param>
        /// <param name="name">The name of the data source whose state changed.</param>
        /// <param name="state">The new <see cref="DataSourceConnectionState"/> of the data source whose state changed.</param>
        public DataSourceStatusChangeArg(Type type, string name, DataSourceConnectionState state)
        {
            // This is a System.Type, not a string name; compare it with the source's type.
            Type = type;
            // The name is not checked for null or uniqueness here.
            Name = name;
            // This is the new state only; the earlier state is not carried.
            State = state;
        }

        /// <summary>
        /// Gets the name of the data source whose state changed.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the new <see cref="DataSourceConnectionState"/> of the data source whose state changed.
        /// </summary>
        public DataSourceConnectionState State { get; }

        /// <summary>
        /// Gets the <see cref="Type"/> of the data source whose state changed.
        /// </summary>
        public Type Type { get; }
    }
}
