/*
 * Renders a double as 32 bits in eight groups of four binary digits, e.g. "0000 0000 0000 0000
 * 0000 0000 0000 1010" for 10.7; any non-double gives all zeros.
 */
using System;
using System.Globalization;
using RENVINIX.Atlas.Platform.Interfaces;
using RENVINIX.Atlas.Platform.ObjectPool;
using StringBuilder = System.Text.StringBuilder;

namespace RENVINIX.Atlas.Platform.Data
{
	internal class BinaryFormatProvider : IBinaryFormatProvider
	{
		private static readonly Type CustomFormatterInterfaceType = typeof(ICustomFormatter);

		private const string SingleSpace = " ";

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			var sb = PooledStringBuilder.GetInstance();
			if (!(arg is double))
			{
				return "0000 0000 0000 0000 0000 0000 0000 0000";
			}

			// The cast drops the fraction, so 10.7 becomes 10; a negative value such as -1 gives
			// "FFFFFFFF" below and therefore eight "1111" groups.
			var int32Value = (int)(double)arg;

			var byteCharacters = int32Value.ToString("X8");

			var octets = new byte[byteCharacters.Length];
			var i = 0;
			foreach (char character in byteCharacters)
			{
				// Each hex digit is parsed on its own, giving a value from 0 to 15 that fills one
				// zero-padded four-digit group.
				octets[i] = byte.Parse(character.ToString(CultureInfo.InvariantCulture), NumberStyles.HexNumber);
				i++;
			}

			for (var j = 0; j < octets.Length; j++)
			{
				var octet = octets[j];
				sb.Builder.Append($"{Convert.ToString(octet, 2).PadLeft(4, '0')}{SingleSpace}");
			}

			return sb.ToStringAndFree().TrimEnd(' ');
		}

		public object GetFormat(Type formatType)
		{
			if (formatType == CustomFormatterInterfaceType)
			{
				return this;
			}

			return null;
		}
	}
}
