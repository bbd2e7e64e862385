using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IXAxisMappingsController
  {
    IXAxisMappingAdapter DefaultXAxisMapping { get; }
    INotifyingCollection<IXAxisMappingAdapter> XAxisMappings { get; }

    // This just adds this xaxismapping as a new instance into the XAxisMappings.  It generally changes what is displayed on the graph and list of display pickers.
    void AddNewXAxisMappingFor(IXAxisMappingRegistration xAxisMappingRegistration);

    /// <summary>
    /// This method provides an easy interface for any change to the current XAxisMapping.  The XAxisMappingAdapter determines the XAxisMappingInstanceIdentifier.
    /// </summary>
    IXAxisMappingAdapter GetNextXAxisMapping(IXAxisMappingAdapter currentXAxisMappingAdapter);

    // This configures the XAxisMappingInstance with session information.  Called from the XAxisMappingAdapter to configure the instance for the new session.
    IXAxisMappingInstance GetXAxisMappingInstanceFor(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController);
    /// <summary>
    /// Loads saved model mappings into XAxisMappings.
    /// </summary>
    void LoadMappingsFromModel(IList<XAxisMapping> xAxisMappings);
    void RemoveAllXAxisMappings();

    /// <summary>
    /// Removes by instance identifier, so other instances of the same registration stay.
    /// </summary>
    void RemoveXAxisMapping(Guid instanceIdentifier);
  }
}
