/*
 * Carries the identities of dragged parameter sets together with an identifier for the display
 * they came from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    [Serializable]
    public sealed class DraggedParameters : IDraggedParameters
    {
        public DraggedParameters(IEnumerable<IParameterSet> parameterSets)
        {
            // Each call gets a fresh random identifier here rather than one belonging to an
            // existing display.
            SourceDisplayIdentifier = Guid.NewGuid();
            // Only the name, application name and identifier are copied, and ToList runs the
            // projection immediately so a lazy source is read once.
            ParameterSetModels = parameterSets.Select(parameterSet => new ParameterSetModel { Name = parameterSet.Name, ApplicationName = parameterSet.ApplicationName, Identifier = parameterSet.Identifier }).ToList();
        }

        public DraggedParameters(Guid sourceDisplayIdentifier, IReadOnlyList<ParameterSetModel> parameterSetModels)
        {
            SourceDisplayIdentifier = sourceDisplayIdentifier;
            // Keeps the given list as it is, without copying it.
            ParameterSetModels = parameterSetModels;
        }

        public IReadOnlyList<ParameterSetModel> ParameterSetModels { get; }

        public Guid SourceDisplayIdentifier { get; }
    }
}
