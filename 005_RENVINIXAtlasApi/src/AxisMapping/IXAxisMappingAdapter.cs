/*
 * Wraps one x-axis mapping for the application. It adds an instance identifier, a registration id,
 * an editable name, its model, a mapped data source and whether it can be removed, alongside the
 * mapping's own axis, inputs and configuration view.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingAdapter : IDisposable
  {
    event EventHandler ConfigurationChanged;

    bool CanBeRemoved { get; }
    IXAxisMappingConfigurationView ConfigurationView { get; }
    Guid InstanceIdentifier { get; }
    string Name { get; set; }
    IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs { get; }
    Guid RegistrationUniqueId { get; }
    IXAxisMappedDataSource XAxisMappedDataSource { get; }
    XAxisMapping XAxisMappingModel { get; }

    IAxis GetAxis();
  }
}
