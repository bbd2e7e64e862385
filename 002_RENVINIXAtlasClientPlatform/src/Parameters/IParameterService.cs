using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Parameters
{
    /// <summary>
    /// A service used to expose available parameters.
    /// </summary>
    public interface IParameterService
    {
        /// <summary>
        /// Gets a read only list of available <see cref="IParameterContainer"/>.
        /// </summary>
        IReadOnlyList<IParameterContainer> ParameterContainers { get; }

        /// <summary>
        /// Gets a read only list of available primary <see cref="IParameter"/> for all opened sessions.
        /// </summary>
        IReadOnlyList<IParameter> PrimaryParameters { get; }

        /// <summary>
        /// Adds the specified parameter to the primary composite session.
        /// </summary>
        void AddParameter(string identifier);
    }
}
