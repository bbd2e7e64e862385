using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// An interface that describes some logical grouping of parameters.
    /// </summary>
    public interface IParameterContainer
    {
        /// <summary>
        /// Gets the <see cref="AtlasColor"/> for this group of parameters.
        /// </summary>
        AtlasColor Color { get; }

        /// <summary>
        /// Gets the identifier for this group.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Get the <see cref="Guid"/> specific to this group of parameters.
        /// </summary>
        Guid InstanceIdentifier { get; }

        /// <summary>
        /// Gets the name of this group.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the collection of <see cref="IParameter"/> associated with this group.
        /// </summary>
        IReadOnlyList<IParameter> Parameters { get; }
    }
}
