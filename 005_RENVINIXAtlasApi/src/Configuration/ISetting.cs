/*
 * A named setting with a settable type and value text, details, and a read-only flag.
 */
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Configuration
{
  public interface ISetting
  {
    IEnumerable<IDetail> Details { get; }
    string Name { get; }
    bool ReadOnly { get; }
    string Type { get; set; }
    string Value { get; set; }
  }
}
