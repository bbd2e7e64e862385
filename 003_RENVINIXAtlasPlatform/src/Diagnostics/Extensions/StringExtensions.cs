/*
 * Parses "key:value" strings into a dictionary: "a:b:c" yields a → b with the rest ignored,
 * entries without a colon are skipped, and for a repeated key the first value wins.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Diagnostics.Extensions;

internal static class StringExtensions
{
	public static Dictionary<string, string> ToDictionary(this string[] source)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		for (int i = 0; i < source.Length; i++)
		{
			string[] array = source[i].Split(':');
			if (array.Length > 1)
			{
				dictionary.TryAdd(array[0], array[1]);
			}
		}
		return dictionary;
	}
}
