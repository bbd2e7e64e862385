/*
 * Public service that lists parameter containers and primary parameters, adds containers by
 * identifier with optional duplicates, and reports removal as bool; the internal enum names three
 * add outcomes.
 */
using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Client.Platform.Parameters;

namespace RENVINIX.Atlas.Client.Presentation.Services
{
    enum DisplayParameterAddedResult
    {
        Added,
        Pending,
        Failed
    }

    public interface IDisplayParameterService : IDisposable
    {
        IReadOnlyList<IDisplayParameterContainer> ParameterContainers { get; }
        IReadOnlyList<IDisplayParameter> PrimaryParameters { get; }

        void AddParameterContainer(string identifier, bool allowDuplicate);
        void AddParameterContainer(string identifier);
        bool RemoveParameterContainer(string identifier);
    }
}
