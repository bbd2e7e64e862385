using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// Representation of a display parameter
    /// </summary>
    public interface IDisplayParameter
    {
        /// <summary>
        /// Gets the composite session key
        /// </summary>
        CompositeSessionKey CompositeSessionKey { get; }

        /// <summary>
        /// Gets the conversion for the parameter
        /// </summary>
        IConversion Conversion { get; }

        /// <summary>
        /// Gets the cursor point
        /// </summary>
        long CursorPoint { get; }

        /// <summary>
        /// Gets the formatted name
        /// </summary>
        string FormattedName { get; }

        /// <summary>
        /// Gets the identifier
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets the instance identifier
        /// </summary>
        Guid InstanceIdentifier { get; }

        /// <summary>
        /// Gets an indication of whether the parameter is available.  A parameter may not be availble if, for example, a session has not finished loading
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Gets whether the parameter is the primary parameter
        /// </summary>
        bool IsPrimary { get; }

        /// <summary>
        /// Gets the name of the parameter
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the session parameter
        /// </summary>
        ISessionParameter SessionParameter { get; }
    }
}
