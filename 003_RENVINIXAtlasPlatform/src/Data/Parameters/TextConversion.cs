/*
 * Maps numeric parameter values to display text using the value and string tables of a conversion
 * adapter. SyncToAdapter, run once from the constructor, copies the adapter's default, strings and
 * values. It also builds a dictionary keyed by value and records its smallest and largest keys.
 * TryLookupText then resolves a value by exact match or, within that range, by the nearest lower
 * key.
 */
using System.Diagnostics;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Data.Parameters;

[DebuggerDisplay("TextConversion: {" + nameof(Name) + "}")]
internal sealed class TextConversion : Conversion, ITextConversion
{
  private readonly IConversionAdapter conversionAdapter;
  private double lookupMax;
  private double lookupMin;

  public TextConversion(IConversionAdapter conversionAdapter) : base(conversionAdapter)
  {
    this.conversionAdapter = conversionAdapter;
    SyncToAdapter();
  }

  public IReadOnlyDictionary<double, string> TextLookupValues { get; private set; }

  public bool TryLookupText(double unformattedValue, out string valueCandidate)
  {
    if (TextLookupValues == null || !TextLookupValues.Any())
    {
      // With no table, every value maps to the default text and the lookup counts as successful.
      valueCandidate = DefaultValue;
      return true;
    }

    // Exact match to value
    if (TextLookupValues.TryGetValue(unformattedValue, out valueCandidate))
    {
      return true;
    }

    // Values below the smallest key or above the largest key fall back to the default text.
    if (unformattedValue < lookupMin || unformattedValue > lookupMax)
    {
      valueCandidate = DefaultValue;
    }
    else
    {
      // Find a value lower than value and return corresponding text
      var array = TextLookupValues.Keys.OrderBy(x => x).ToArray();
      // Example: with keys 0, 10 and 20 and a value of 15, BinarySearch returns the complement of
      // insertion point 2; ~ turns that back into 2, and the decrement gives 1, so the text for
      // key 10 is used.
      var index = Array.BinarySearch(array, unformattedValue);
      if (index < 0)
      {
        index = ~index;
      }

      index--;

      if (index >= 0 && index < array.Length)
      {
        TextLookupValues.TryGetValue(array[index], out valueCandidate);
      }
    }

    // Success means non-empty text, so an empty default or an empty entry found by the range
    // search reports false.
    return !string.IsNullOrEmpty(valueCandidate);
  }

  private IReadOnlyDictionary<double, string> CreateLookupValues()
  {
    var lookupValues = new Dictionary<double, string>();

    for (var i = 0; i < conversionAdapter.Values.Length; i++)
    {
      // For duplicate values the first string wins; StringValues is read at the same index as
      // Values, so it must be at least as long.
      if (!lookupValues.ContainsKey(conversionAdapter.Values[i]))
      {
        lookupValues.Add(conversionAdapter.Values[i], conversionAdapter.StringValues[i]);
      }
    }

    // With an empty table, lookupMin and lookupMax keep their previous values.
    if (lookupValues.Keys.Any())
    {
      lookupMin = lookupValues.Keys.Min();
      lookupMax = lookupValues.Keys.Max();
    }

    return lookupValues;
  }

  private void SyncToAdapter()
  {
    DefaultValue = conversionAdapter.DefaultValue;
    StringValues = conversionAdapter.StringValues;
    Values = conversionAdapter.Values;
    TextLookupValues = CreateLookupValues();
  }
}
