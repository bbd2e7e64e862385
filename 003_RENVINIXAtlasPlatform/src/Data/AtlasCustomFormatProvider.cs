/*
 * Routes composite formatting to one of five custom formatters, chosen by the first character of
 * the format string, and falls back to the value's own formatting when no formatter matches. The
 * constructor fills a read-only map from specifier letter to formatter. Format looks the letter up
 * and passes the whole format string on. GetFormat returns this object for ICustomFormatter, so it
 * can serve as an IFormatProvider.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Platform.Interfaces;

namespace RENVINIX.Atlas.Platform.Data
{
	internal class AtlasCustomFormatProvider : IAtlasCustomFormatProvider
	{
		private static readonly Type CustomFormatterInterfaceType = typeof(ICustomFormatter);
		private const char BinaryFormatSpecifier = 'B';
		private const char HexFormatSpecifier = 'X';
		private const char IpAddressFormatSpecifier = 'I';
		private const char LifeCodeFormatSpecifier = 'L';
		private const char OctalFormatSpecifier = 'O';
		private readonly IReadOnlyDictionary<char, ICustomFormatter> customFormatProvidersByFormatSpecifier;

		public AtlasCustomFormatProvider(
			IBinaryFormatProvider binaryFormatProvider,
			IHexFormatProvider hexFormatProvider,
			IIpAddressFormatProvider ipAddressFormatProvider,
			IOctalFormatProvider octalFormatProvider,
			ILifeCodeFormatProvider lifeCodeFormatProvider)
		{
			customFormatProvidersByFormatSpecifier = new Dictionary<char, ICustomFormatter>
			{
				{ BinaryFormatSpecifier, binaryFormatProvider },
				{ HexFormatSpecifier, hexFormatProvider },
				{ IpAddressFormatSpecifier, ipAddressFormatProvider },
				{ OctalFormatSpecifier, octalFormatProvider },
				{ LifeCodeFormatSpecifier, lifeCodeFormatProvider }
			};
		}

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			// The null character is not a key in the map, so a null or empty format always takes
			// the fallback path.
			char formatSpecifier = '\0';

			if (!string.IsNullOrEmpty(format))
			{
				// Case is folded, so "x4" and "X4" both pick the hex formatter; only the first
				// character chooses, and the full string, e.g. "x4", reaches that formatter
				// unchanged.
				formatSpecifier = char.ToUpper(format[0]);
			}

			if (!customFormatProvidersByFormatSpecifier.TryGetValue(formatSpecifier, out ICustomFormatter customFormatProvider))
			{
				return DelegateFormatting(format, arg, formatProvider);
			}

			return customFormatProvider.Format(format, arg, formatProvider);
		}

		public object GetFormat(Type formatType)
		{
			if (formatType == CustomFormatterInterfaceType)
			{
				return this;
			}

			return null;
		}

		private static string DelegateFormatting(string format, object arg, IFormatProvider formatProvider)
		{
			// IFormattable values get the format and provider; any other value uses its plain
			// ToString.
			var value = (arg as IFormattable)?.ToString(format, formatProvider) ?? arg?.ToString();

			return value.RoundAsExpected(arg?.ToString(), format).FixMinusZeroString();
		}
	}
}
