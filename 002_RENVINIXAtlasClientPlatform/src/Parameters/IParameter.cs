using RENVINIX.Atlas.Api.Data.Parameters;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// An interface that describes an individual parameter and its values.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// Gets the <see cref="CompositeSessionKey"/> associated with this <see cref="IParameter"/>.
        /// </summary>
        CompositeSessionKey CompositeSessionKey { get; }

        /// <summary>
        /// Gets the <see cref="IConversion"/> associated with this <see cref="IParameter"/>.
        /// </summary>
        IConversion Conversion { get; }

        /// <summary>
        /// Gets the current cursor point.
        /// </summary>
        long CursorPoint { get; }

        /// <summary>
        /// Gets the formatted display name of the parameter.
        /// </summary>
        string FormattedName { get; }

        /// <summary>
        /// Gets the parameter identifier.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Get the <see cref="Guid"/> associated with this parameter.
        /// </summary>
        Guid InstanceIdentifier { get; }

        /// <summary>
        /// Gets whether or not this parameter is a primary parameter.
        /// </summary>
        bool IsPrimary { get; }

        /// <summary>
        /// Gets the name of this parameter.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the parameter info associated with this parameter.
        /// </summary>
        IParameterInfo ParameterInfo { get; }
    }
}
