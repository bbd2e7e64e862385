/*
 * Event data for ParametersDropped, carrying the parameter set models taken from the dropped
 * DraggedParameters; the property is set only in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.WindowsForms;

[ExcludeFromCodeCoverage]
public sealed class DraggedParametersEventArgs : EventArgs
{
    public DraggedParametersEventArgs(IEnumerable<ParameterSetModel> parameterSetModels)
    {
        this.ParameterSetModels = parameterSetModels;
    }

    public IEnumerable<ParameterSetModel> ParameterSetModels { get; private set; }
}
