using RENVINIX.Atlas.Api.Core;
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// Represents a set of display parameters
    /// </summary>
    public interface IDisplayParameterContainer
    {
        /// <summary>
        /// Gets the color
        /// </summary>
        AtlasColor Color { get; }

        /// <summary>
        /// Gets the identifier
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets the instance identifier
        /// </summary>
        Guid InstanceIdentifier { get; }

        /// <summary>
        /// Gets the name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the parameters
        /// </summary>
        IReadOnlyList<IDisplayParameter> Parameters { get; }
    }
}
