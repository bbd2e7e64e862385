using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Parameters
{
	/// <summary>
	/// Conversion that maps raw numeric values to text labels. Values and StringValues are parallel
	/// arrays, and TextLookupValues gives the same pairs keyed by the numeric value. When
	/// TryLookupText finds no match, it returns false and the caller should fall back to
	/// DefaultValue or to the number itself.
	/// </summary>
	public interface ITextConversion
		: IConversion
	{
		/// <summary>
		/// Gets the default value.
		/// </summary>
		string DefaultValue { get; }

		/// <summary>
		/// return the string array of stringValues
		/// </summary>
		string[] StringValues { get; }

		/// <summary>
		/// Gets the text lookup values.
		/// </summary>
		IReadOnlyDictionary<double, string> TextLookupValues { get; }

		/// <summary>
		/// return the array of values
		/// </summary>
		double[] Values { get; }

		/// <summary>
		/// Attempts to convert an unit&lt;-&gt;text lookup for the double value.
		/// </summary>
		/// <param name="unformattedValue">The value to be converted.</param>
		/// <param name="valueCandidate">The lookup text, if it exists.</param>
		/// <returns>True if a lookup if found.</returns>
		bool TryLookupText(double unformattedValue, out string valueCandidate);
	}
}
