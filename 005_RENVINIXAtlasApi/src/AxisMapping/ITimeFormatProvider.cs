/*
 * Read-only maps from long keys to ValueFormat, one for the cursor and one for the x-axis.
 */
using System.Collections.ObjectModel;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface ITimeFormatProvider
  {
    ReadOnlyDictionary<long, ValueFormat> CursorTimeFormatValues { get; }
    ReadOnlyDictionary<long, ValueFormat> XAxisTimeFormatValues { get; }
  }
}
