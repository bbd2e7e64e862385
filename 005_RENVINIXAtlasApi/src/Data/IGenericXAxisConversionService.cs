/*
 * Converts times and ranges in the primary session into the matching times and ranges of a
 * secondary session, through an x-axis mapping instance. One primary range can give several
 * secondary ranges, returned as a read-only list. The second time overload also takes a generic
 * offset.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data
{
  public interface IGenericXAxisConversionService
  {
    IReadOnlyList<IDataRange> ConvertPrimarySessionRangeToSecondarySessionRanges(IDataRange primaryDataRange, CompositeSessionKey sessionKey, IXAxisMappingInstance xAxisMappingInstance);
    long ConvertPrimarySessionTimeToSecondarySessionTime(ICompositeSessionController secondarySession, long primarySessionTime, IXAxisMappingInstance xAxisMappingInstance);
    long ConvertPrimarySessionTimeToSecondarySessionTime(ICompositeSessionController secondarySession, long primarySessionTime, IXAxisMappingInstance xAxisMappingInstance, double genericOffset);
  }
}
