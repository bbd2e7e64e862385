/*
 * Translates display options from older workbook XML into ModelProperty elements for the newer
 * format, driven by static lookup tables. Those tables give per-display and global renames,
 * per-display and global value rewrites, properties to skip, flags to merge, newer-format defaults
 * and type hints. ShouldWeIgnoreProperty and ShouldWeMergeProperty tell, for one option, whether
 * to drop it or to fold it into another property. AddDisplayProperty handles Name/Value options,
 * ProcessMultiProperty handles options whose content is child nodes, and MergeDisplayProperties
 * turns true statistic flags into StatisticLevel entries. Every value passes through
 * ConvertTypeSpecificValue, gets an xsi:type from SetNodeTypeAttribute, and is stored under the
 * name returned by GetMappedName.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
	internal static class DisplayPropertiesHelper
	{
		#region Properties

		/// <summary>
		/// Keyed by display type, then old property name. The "StatisticLevel" key is not a display
		/// type: MergeDisplayProperties uses it to turn flag names into enum member names, for
		/// example ShowLapStatistics becoming "Lap".
		/// </summary>
		private static readonly IReadOnlyDictionary<string, Dictionary<string, string>> NameMappings =
			new Dictionary<string, Dictionary<string, string>>
				{
					{
						"BitDisplay", new Dictionary<string, string>
						{
							{ "ShowGridLines", "HideGrid" }
						}
					},
					{
						"Scatterplot", new Dictionary<string, string>
						{
							{ "ShowGridLines", "GridLines" }
						}
					},
					{
						"Waveform", new Dictionary<string, string>
						{
							{ "GridSize", "GridDisplayMode" },
							{ "ShowWarningIndicator", "LegendShowWarningIndicator" }
						}
					},
					{
						"StatisticLevel", new Dictionary<string, string>
						{
							{ "ShowAllStatistics", "All" },
							{ "ShowDisplayStatistics", "Display" },
							{ "ShowSessionStatistics", "Session" },
							{ "ShowLapStatistics", "Lap" }
						}
					}
				};

		/// <summary>
		/// Checked only after the display-specific table has no match, so a display-specific rename
		/// wins.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, string> GlobalNameMappings =
			new Dictionary<string, string>()
				{
					{ "DisplayBackgroundColor", "BackgroundColor" }
				};

		/// <summary>
		/// Assume people would never really have default values unless they'd set them explicitly.
		/// Therefore this only needs to handle the case where the a9 value != the a10 value, i.e. true != false.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, Dictionary<string, Dictionary<string, string>>> ValueMappings =
			new Dictionary<string, Dictionary<string, Dictionary<string, string>>>
				{
					{
						"BitDisplay", new Dictionary<string, Dictionary<string, string>>
						{
							{
								"ShowGridLines", new Dictionary<string, string>
								{
									{ "true", "false" },
									{ "false", "true" }
								}
							}
						}
					},
					{
						"Scatterplot", new Dictionary<string, Dictionary<string, string>>
						{
							{
								"ShowGridLines", new Dictionary<string, string>
								{
									{ "true", "3" },
									{ "false", "0" }
								}
							}
						}
					},
					{
						"Waveform", new Dictionary<string, Dictionary<string, string>>
						{
							{
								"HighlightMode", new Dictionary<string, string>
								{
									{ "true", "2" },
									{ "false", "0" }
								}
							},
							{
								"GridSize", new Dictionary<string, string>
								{
									{ "none", "1" },
									{ "fine", "0" },
									{ "coarse", "0" },
									{ "normal", "0" }
								}
							},
							{
								"LegendPosition", new Dictionary<string, string>
								{
									{ "left", "0" },
									{ "right", "2" },
									{ "top", "1" },
									{ "bottom", "3" }
								}
							},
							{
								"StatisticLevel", new Dictionary<string, string>
								{
									{ "Display", "1" },
									{ "All", "16" },
									{ "Lap", "2" },
									{ "Session", "4" }
								}
							}
						}
					}
				};

		/// <summary>
		/// Applied in ConvertTypeSpecificValue before the per-display value table. Matching is
		/// exact and case-sensitive: "#FFFFFFFF" becomes "#FF000000", while "#ffffffff" or any
		/// other colour passes through unchanged.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, Dictionary<string, string>> GlobalValueMappings =
			new Dictionary<string, Dictionary<string, string>>()
				{
					{
						"DisplayBackgroundColor", new Dictionary<string, string>()
						{
							{ "#FFFFFFFF", "#FF000000" }
						}
					}
				};

		/// <summary>
		/// Keyed by display type; a listed property is dropped only on that display type.
		/// </summary>
		private static readonly IReadOnlyDictionary<string, HashSet<string>> PropertiesToIgnore =
			new Dictionary<string, HashSet<string>>()
				{
					{
						"CircuitDisplay", new HashSet<string>
						{
							"ShowAnnotations"
						}
					}
				};

		// Specifies the AB9 Display properties we need to combine into 1 on the A10 display
		// KEY : AB9 Display name
		//		KEY : AB9 Display Property name
		//		VALUE : A10 Display property
		internal static readonly Dictionary<string, Dictionary<string, string>> PropertiesToBeMerged = new
			Dictionary<string, Dictionary<string, string>>
				{
					{
						"Waveform", new Dictionary<string, string>
						{
							{ "ShowAllStatistics", "StatisticLevel" },
							{ "ShowDisplayStatistics", "StatisticLevel" },
							{ "ShowSessionStatistics", "StatisticLevel" },
							{ "ShowLapStatistics", "StatisticLevel" }
						}
					}
				};

		// Maps the defaults of the A10 display properties
		// For all the types like ParameterYScaleMode, we list a default. Unfortunately, we can't give
		// the defaults as strings because A9 uses variable case for the same enums, so we have to do some
		// manipulation downstream - we use the numeric value.
		// KEY : AB10 options
		// VALUE : default AB10 values of the options
		internal static readonly IReadOnlyDictionary<string, object> Options = new Dictionary<string, object>
			{
				{ "AlignGridToYScale", false },
				{ "AutoSize", false },
				{ "CursorMode", CursorMode.Value },
				{ "CustomGridSize", 5.0 },
				{ "DisplayBackgroundColor", "#FF000000" },
				{ "DrawLeftToRight", false },
				{ "EventMaskHigh", false },
				{ "EventMaskLow", false },
				{ "EventMaskMedium", false },
				{ "GridSize", 2 },
				{ "HighlightMode", 3 },
				{ "LeftToRightMargin", "0.000000" },
				{ "LegendPosition", 0 },
				{ "MaskAllEventPriority", false },
				{ "MaskDebugEventPriority", false },
				{ "MaskHighEventPriority", false },
				{ "MaskLowEventPriority", false },
				{ "MaskMediumEventPriority", false },
				{ "MinimumPrecision", 3 },
				{ "NoScrollAcrossLaps", false },
				{ "ParameterJustification", 1 },
				{ "SelectedXAxisMode", "time" },
				{ "ShowAllStatistics", false },
				{ "ShowAnnotations", false },
				{ "ShowBookmarks", false },
				{ "ShowCircuit", false },
				{ "ShowCircuitStripe", false },
				{ "ShowDeltaStatistics", false },
				{ "ShowDescription", true },
				{ "ShowDisplayStatistics", false },
				{ "ShowEventMarkers", true },
				{ "ShowGridLines", false },
				{ "ShowHighPriority", false },
				{ "ShowLapMarkers", true },
				{ "ShowLapNames", true },
				{ "ShowLapStatistics", false },
				{ "ShowLegend", true },
				{ "ShowMaxStatistics", false },
				{ "ShowMeanStatistics", false },
				{ "ShowMinStatistics", false },
				{ "ShowOtherEvents", false },
				{ "ShowSegments", false },
				{ "ShowSessionStatistics", false },
				{ "ShowStatistics", false },
				{ "ShowStdDevStatistics", false },
				{ "ShowWarningIndicator", false },
				{ "StackYAxis", false },
				{ "Title", "" },
				{ "TitleBarVisible", true },
				{ "UseZAxis", "" },
				{ "CurrentColor", "" },
				{ "LoggedColor", "" },
				{ "ForthcomingColor", "" },
				{ "ResetPerLap", (int)DisplayResetPerLap.Off },
				{ "StatisticLevel", 16 } //RENVINIX.Atlas.Api.StatisticLevel.All
			};

		/// <summary>
		/// These names are always typed xsd:string, even when the value looks numeric, so a
		/// DisplayName of "123" stays a string.
		/// </summary>
		private static readonly HashSet<string> StringPropertyNames = new HashSet<string>
			{
				"DisplayName",
				"Units"
			};

		/// <summary>
		/// Forces xsd:int unless the value parses as a boolean, since SetNodeTypeAttribute tests
		/// booleans first.
		/// </summary>
		internal static readonly HashSet<string> IntPropertyNames = new HashSet<string>
			{
				"AxisLocation",
				"ByteOrder",
				"CursorMode",
				"EventPriority",
				"EventPriorityMask",
				"GridSize",
				"LineStyle",
				"LineWeight",
				"LineWidth",
				"LegendPosition",
				"Orientation",
				"ParameterJustification",
				"Position",
				"SampleDirection",
				"SampleMode",
				"ScatterplotParameterFrequency",
				"VerticalDirection",
				"XAxisMode",
				"YScaleLocation",
				"HighlightMode",
				"ScatterplotCursorMode",
				"ScatterplotDataPointMode",
				"ScatterplotDrawStyle",
				"ScatterplotGridLines",
				"LimitType",
				"FilterType"
			};

		#endregion

		#region Internal Methods

		/// <summary>
		/// Enum-backed properties are parsed after upper-casing only the first character, because
		/// Enum.Parse is case-sensitive. For example "left" becomes "Left", and the result is
		/// returned as the enum's int value. A name that is not a member throws ArgumentException.
		/// </summary>
		internal static object ConvertTypeSpecificValue(string displayName, string propertyName, string value, object defaultValue)
		{
			switch (propertyName)
			{
				case "YScaleLocation":
					return (int)ToEnum<YScaleLocation>(value.FirstCharToUpper());
				case "YScaleMode":
					return (int)ToEnum<ParameterYScaleMode>(value.FirstCharToUpper());
				case "ParameterJustification":
					return (int)ToEnum<ParameterJustification>(value.FirstCharToUpper());
				case "SelectedXAxisMode":
					return (int)ToEnum<XAxisMode>(value.FirstCharToUpper());
				case "SampleMode":
			        return (int)ToEnum<SampleMode>(value.FirstCharToUpper());
				case "FilterType":
					// Either branch returns an int, so the caller cannot tell a LimitType value
					// from a FilterType value.
					switch (value.FirstCharToUpper())//LowPass LimitType type is mapped to Low so rename the values to match this style of the Api LimitType enum
					{
						case "Low":
							return (int)LimitType.Low;
						case "High":
							return (int)LimitType.High;
						default:
							return (int)ToEnum<FilterType>(value.FirstCharToUpper());
					}
				// Returns an AtlasColor object rather than text, and no name or value mapping is
				// applied.
				case "Color":
					return new AtlasColor(value);
				default:
					// The global table is applied first, then the display table. For example, a
					// Scatterplot ShowGridLines of "true" becomes "3", and an unmatched value
					// comes back unchanged, so defaultValue is used only when the value is null.
					value = GetGloballyMappedValues(propertyName, value);
					value = GetMappedValue(displayName, propertyName, value);
                    return value ?? defaultValue;
			}
		}

		/// <summary>
		/// Returns the display-specific rename if there is one, otherwise the global rename,
		/// otherwise the input. For example, GridSize on a Waveform becomes "GridDisplayMode", and
		/// DisplayBackgroundColor on any display becomes "BackgroundColor".
		/// </summary>
		internal static string GetMappedName(string displayName, string propertyName)
		{
            var mappedName = propertyName;

            if (NameMappings.TryGetValue(displayName, out Dictionary<string, string> displayNameMapping) &&
				displayNameMapping.TryGetValue(propertyName, out string displayPropertyName))
			{
				return displayPropertyName;
			}

            if (GlobalNameMappings.TryGetValue(mappedName, out string globalPropertyName))
			{
				return globalPropertyName;
			}

			return mappedName;
		}

		/// <summary>
		/// Unknown displays, properties or values pass through, so a Waveform LegendPosition of
		/// "right" becomes "2", but "Right" stays "Right".
		/// </summary>
		internal static string GetMappedValue(string displayName, string propertyName, string propertyValue)
		{
            var mappedValue = propertyValue;

			if (ValueMappings.TryGetValue(displayName, out Dictionary<string, Dictionary<string, string>> displayNameMapping) &&
				displayNameMapping.TryGetValue(propertyName, out Dictionary<string, string> displayPropertyName))
			{
                mappedValue = displayPropertyName.TryGetValue(propertyValue, out string displayValue) ? displayValue : propertyValue;
			}

			return mappedValue;
		}

		/// <summary>
		/// Looks up by property name alone, so the rewrite applies on every display type.
		/// </summary>
		internal static string GetGloballyMappedValues(string propertyName, string propertyValue)
		{
            var mappedValue = propertyValue;

			if (GlobalValueMappings.TryGetValue(propertyName, out Dictionary<string, string> propertyValueMapping))
			{
				mappedValue = propertyValueMapping.TryGetValue(propertyValue, out string globalValue) ? globalValue : propertyValue;
			}

			return mappedValue;
		}

		/// <summary>
		/// Returns true only when both the display type and the property name appear in
		/// PropertiesToIgnore.
		/// </summary>
		internal static bool ShouldWeIgnoreProperty(string displayName, string propertyName)
		{
            var shouldIgnore = false;

			if (PropertiesToIgnore.TryGetValue(displayName, out HashSet<string> propertiesToIgnore) &&
				propertiesToIgnore.Contains(propertyName))
			{
                shouldIgnore = true;
			}

			return shouldIgnore;
		}

		/// <summary>
		/// Fills the caller's modelPropertyElement instead of appending to a container. The
		/// option's child nodes are wrapped in a new element named after the option, and that
		/// element's serialized XML becomes the stored value. The option must carry a Name
		/// attribute.
		/// </summary>
		internal static void ProcessMultiProperty(
			string displayName,
			XElement a9Option,
			XElement modelPropertyElement)
		{
			var propertyName = a9Option.Attribute("Name").Value;
			var currentValue = new XElement(propertyName);

			foreach (var node in a9Option.Nodes())
			{
				currentValue.Add(node);
			}

			modelPropertyElement.Add(new XElement("CurrentValue", currentValue.ToString()));

            // The value passed here is XML text, so the type check falls through to xsd:string
            // unless the property name is listed in IntPropertyNames or StringPropertyNames.
            var currentValueByType = new XElement("CurrentValueByType", ConvertTypeSpecificValue(displayName, propertyName, currentValue.ToString(), Options.GetValueOrDefault(propertyName)));
			DisplayPropertiesHelper.SetNodeTypeAttribute(currentValueByType, propertyName, currentValue.ToString());

            modelPropertyElement.Add(currentValueByType);
			modelPropertyElement.Add(new XElement("IsApplied", false));
			modelPropertyElement.Add(new XElement("IsEdited", false));

            var originalValueByType = new XElement("OriginalValueByType", ConvertTypeSpecificValue(displayName, propertyName, currentValue.ToString(), Options.GetValueOrDefault(propertyName)));
			DisplayPropertiesHelper.SetNodeTypeAttribute(originalValueByType, propertyName, currentValue.ToString());

            modelPropertyElement.Add(originalValueByType);

			var newPropertyName = GetMappedName(displayName, propertyName);

			modelPropertyElement.Add(new XElement("PropertyName", newPropertyName));
		}

		/// <summary>
		/// The checks run in a fixed order: string list, then boolean, then int list or int parse,
		/// then invariant-culture double, and string last. So "True" gives boolean, "5" gives int,
		/// "0.000000" gives double, and "1,000" gives double because NumberStyles.Any allows
		/// thousands separators. A null element is ignored.
		/// </summary>
		internal static void SetNodeTypeAttribute(XElement element, string propertyName, string a9Value)
		{
			if (element == null)
			{
				return;
			}

			string type;

			if (StringPropertyNames.Contains(propertyName))
			{
				type = "xsd:string";
			}
			else if (bool.TryParse(a9Value, out var _))
			{
				type = "xsd:boolean";
			}
			else if (IntPropertyNames.Contains(propertyName) ||
					 int.TryParse(a9Value, out int _))
			{
				type = "xsd:int";
			}
			else if (double.TryParse(a9Value, System.Globalization.NumberStyles.Any,
					 System.Globalization.CultureInfo.InvariantCulture, out var _))
			{
				type = "xsd:double";
			}
			else
			{
				type = "xsd:string";
			}

			element.SetAttributeValue(WorkbookImportHelper.Xsi + "type", type);
		}

		/// <summary>
		/// Only the StatisticLevel target is handled, and a flag produces an entry only when its
		/// value is true; Convert.ToBoolean throws FormatException on text that is not boolean.
		/// Each true flag adds its own StatisticLevel ModelProperty.
		/// </summary>
		internal static void MergeDisplayProperties(
			string displayType,
			string propertyToMergeTo,
			XElement propertyToMerge,
			XElement propertiesElement)
		{
			var propertyName = propertyToMerge.Attribute("Name").Value;
			var value = propertyToMerge.Attribute("Value").Value;

			if (propertyToMergeTo == "StatisticLevel")
			{
				if (Convert.ToBoolean(value))
				{
					var statisticLevel = new XElement("StatisticLevel");
					statisticLevel.Add(new XAttribute("Name", propertyToMergeTo));
					// Example: ShowLapStatistics maps to "Lap", which parses to
					// StatisticLevel.Lap. AddDisplayProperty then rewrites it through the Waveform
					// value table to "2".
					statisticLevel.Add(new XAttribute("Value", ToEnum<StatisticLevel>(GetMappedName("StatisticLevel", propertyName))));
					AddDisplayProperty(displayType, statisticLevel, propertiesElement);
				}
			}
		}

		/// <summary>
		/// The option needs Name and Value attributes. Typing is done on the converted value, so a
		/// Scatterplot ShowGridLines of "true" becomes "3" typed xsd:int and is stored as
		/// GridLines. Unlike ProcessMultiProperty, no IsApplied element is added.
		/// </summary>
		internal static void AddDisplayProperty(string displayType, XElement a9Option, XElement propertiesElement)
		{
			var propertyName = a9Option.Attribute("Name").Value;
			var value = a9Option.Attribute("Value").Value;
            value = ConvertTypeSpecificValue(displayType, propertyName, value, Options.GetValueOrDefault(propertyName)).ToString();

            var modelPropertyElement = new XElement("ModelProperty");
			modelPropertyElement.Add(new XElement("CurrentValue", value));

            var currentValueByType = new XElement("CurrentValueByType", value);
			DisplayPropertiesHelper.SetNodeTypeAttribute(currentValueByType, propertyName, value);
			modelPropertyElement.Add(currentValueByType);

			modelPropertyElement.Add(new XElement("IsEdited", false));

            var originalValueByType = new XElement("OriginalValueByType", value);
			DisplayPropertiesHelper.SetNodeTypeAttribute(originalValueByType, propertyName, value);
			modelPropertyElement.Add(originalValueByType);

			var newPropertyName = DisplayPropertiesHelper.GetMappedName(displayType, propertyName);

			modelPropertyElement.Add(new XElement("PropertyName", newPropertyName));

			propertiesElement.Add(modelPropertyElement);
		}

		/// <summary>
		/// When no merge applies, the out value is string.Empty and the method returns false.
		/// </summary>
		internal static bool ShouldWeMergeProperty(string displayName, string propertyName, out string propertyToMergeTo)
		{
			propertyToMergeTo = string.Empty;
			bool weShouldMergeTheProperty = false;
			if (PropertiesToBeMerged.TryGetValue(displayName, out Dictionary<string, string> propertyToMergeMap) &&
				propertyToMergeMap.TryGetValue(propertyName, out string propertyToMerge))
			{
				propertyToMergeTo = propertyToMerge;
				weShouldMergeTheProperty = true;
			}

			return weShouldMergeTheProperty;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Enum.Parse is case-sensitive, accepts numeric strings, and throws ArgumentException on
		/// unknown names.
		/// </summary>
		private static T ToEnum<T>(string str)
		{
			return (T)Enum.Parse(typeof(T), str);
		}

		#endregion
	}
}
