using System;
using System.Collections.Generic;

using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Presentation
{
    public interface IDraggedParameters
    {
        /// <summary>
        /// The parameter sets carried by the drag.
        /// </summary>
        IReadOnlyList<ParameterSetModel> ParameterSetModels { get; }

        /// <summary>
        /// To support plots going from one display to another, dragged data must have the source display's unique identifier copied here.
        /// </summary>
        Guid SourceDisplayIdentifier { get; }
    }
}
