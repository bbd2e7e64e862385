/*
 * A disposable x-axis mapping: Map turns an input into output, GetAxis gives its axis, and
 * ConfigurationChanged reports configuration edits.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMapping : IDisposable
  {
    event EventHandler ConfigurationChanged;

    IXAxisMappingConfigurationView ConfigurationView { get; }
    IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs { get; }

    IAxis GetAxis();
    XAxisMappingOutput Map(IXAxisMappingInput input);
  }
}
