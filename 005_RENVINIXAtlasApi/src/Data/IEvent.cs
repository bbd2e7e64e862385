/*
 * An event record with timestamp, definition key, group, status text, editable flag, and settable
 * raw and converted data.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data
{
  public interface IEvent
  {
    IList<double> ConvertedData { get; set; }
    int EventDefinitionKey { get; set; }
    string GroupName { get; set; }
    bool IsEditable { get; set; }
    ICollection<double> RawData { get; set; }
    string StatusText { get; set; }
    long TimeStamp { get; set; }
  }
}
