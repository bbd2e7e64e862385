/*
 * Formats a raw data value for display. When the format is exactly "{0}" and the native conversion
 * is a text conversion, it first tries to map the numeric value to text; otherwise it applies the
 * transform and formats the result with the custom format provider. It returns false with an empty
 * string when no conversion is given or formatting throws.
 */
using System.Globalization;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Platform.ObjectPool;
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.Data;

internal class DataValueFormattingService : IDataValueFormattingService
{
	private readonly IAtlasCustomFormatProvider customFormatProvider;

	public DataValueFormattingService(IAtlasCustomFormatProvider customFormatProvider)
	{
		this.customFormatProvider = customFormatProvider;
	}

	public bool TryFormat(IConversion nativeConversion, IDataValueConversion? dataValueConversion, object unformattedDataValue, out string formattedDataValue)
	{
		if (dataValueConversion == null)
		{
			formattedDataValue = string.Empty;
			return false;
		}

		if (dataValueConversion.Format is "{0}" && nativeConversion is { IsTextConversion: true })
		{
			var textConversion = (ITextConversion)nativeConversion;

			bool dataValueParsed;
			double unformattedDataValueDouble;
			if (unformattedDataValue is double)
			{
				unformattedDataValueDouble = (double)unformattedDataValue;
				dataValueParsed = true;
			}
			else
			{
				// Values that are not doubles are parsed with the invariant culture and any number
				// style; the string "3", for example, becomes 3.0 before lookup. A failed parse or
				// lookup falls through to the transform path.
				dataValueParsed = double.TryParse(unformattedDataValue.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out unformattedDataValueDouble);
			}

			if (dataValueParsed && textConversion.TryLookupText(unformattedDataValueDouble, out formattedDataValue))
			{
				return true;
			}
		}

		var transformedValue = dataValueConversion.Transform.ApplyTo(unformattedDataValue);
		// A NaN result is reported as the text "NaN" without passing through the format provider.
		if (transformedValue is double and double.NaN)

		{
			formattedDataValue = "NaN";
			return true;
		}

		// AppendFormat throws for a malformed format or a provider error; the catch turns any
		// exception into false and an empty string.
		try
		{
			var sb = PooledStringBuilder.GetInstance();
			sb.Builder.AppendFormat(customFormatProvider, dataValueConversion.Format, transformedValue);
			formattedDataValue = sb.ToStringAndFree();
			return true;
		}
		catch (Exception)
		{
			formattedDataValue = string.Empty;
			return false;
		}
	}
}
