/*
 * Turns imported display options, which are elements with Name and Value attributes, into
 * ModelProperty elements for a workbook's property list. Each ModelProperty holds the raw
 * CurrentValue, typed CurrentValueByType and OriginalValueByType copies tagged with an xsi:type,
 * IsApplied and IsEdited set to false, and a PropertyName renamed through NameMappings.
 * ConvertTypeSpecificValue turns option text into enum integers or other values,
 * SetNodeTypeAttribute picks the schema type, and both AddParameterProperty and
 * ProcessMultiProperty call these. Flags listed in PropertiesToBeMerged are folded by
 * MergeParameterProperties into a single StatisticsToDisplay or ShowCriticalLimits entry in the
 * same list. The remaining helpers find, copy or overwrite existing ModelProperty entries by their
 * PropertyName text.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
    internal static class ParameterPropertiesHelper
    {
        /// <summary>
        /// Names whose typed values are tagged xsd:string by SetNodeTypeAttribute even when the
        /// text would parse as a number or boolean. The check sees the name before NameMappings
        /// renames it, so DisplayName is matched here rather than Name.
        /// </summary>
        private static readonly HashSet<string> StringPropertyNames = new HashSet<string>
            {
               "DisplayName",
                "Units"
            };

        /// <summary>
        /// Renames applied by GetMappedName to the PropertyName written as the last child of each
        /// ModelProperty; names not listed pass through unchanged. Conversion and typing still see
        /// the unmapped name, so HideTrace is converted and typed as HideTrace but stored as
        /// IsHidden.
        /// </summary>
        private static readonly Dictionary<string, string> NameMappings = new Dictionary<string, string>
                {
                        {"HideTrace", "IsHidden"},
                        {"DisplayName", "Name"},
                        {"LineWidth", "TraceHeight"},
                };

        /// <summary>
        /// Names tagged xsd:int by SetNodeTypeAttribute even when their text is not numeric, such
        /// as a LineStyle of DashDash. This check comes after the boolean test, so true or false
        /// text under one of these names is still typed xsd:boolean.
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
                "FilterType",


            };

        /// <summary>
        /// Default values of the option names passed to AddParameterProperty or
        /// ProcessMultiProperty; a name not listed here has a null default.
        /// </summary>
        internal static readonly IReadOnlyDictionary<string, object> Options = new Dictionary<string, object>
            {
                {"Axis" , false},
                {"AxisType" , ""},
                {"BitTellTales" , true},
                {"ClipTrace" , false},
                {"CriticalMaximum" , "0.000000"},
                {"CriticalMinimum" , "0.000000"},
                {"BitOptions" , ""},
                {"DisplayMaximum" , "0.000000"},
                {"DisplayMinimum" , "0.000000"},
                {"DisplayName" , ""},
                {"DistributionMaximum" , "0.000000"},
                {"DistributionMinimum" , "0.000000"},
                {"DisplayVertical" , true},
                {"FilterType" , 0},
                {"FilterFrequency" , ""},
                {"MinOnTime" , 0},
                {"FormatString" , ""},
                {"HideTrace" , false},
                {"InterpolateBetweenSamples" , false},
                {"LimitLeadingEdge" , false},
                {"LineStyle" , 0},
                {"LineWidth" , 0},
                {"LineWeight" , 0},
                {"Name" , ""},
                {"NumberOfDisplayCharacters" , 0},
                {"ParameterStateDisplayMode" , 0},
                {"SampleMode" , 5},
                {"SampleValueOffset" , "0.000000"},
                {"ShowCornerFrequency" , false},
                {"ShowCriticalLimits" , false},
                {"ShowUnits" , true},
                {"ShowHeaders" , true},
                {"ShowGrid" , true},
                {"ShowBitCaptions" , true},
                {"ShowWarningLimits" , false},
                {"Units" , ""},
                {"ValueFormatString" , ""},
                {"WarningMaximum" , "0.000000"},
                {"WarningMinimum" , "0.000000"},
                {"YScaleLocation" , 3},
                {"YScaleVisible" , false},
                {"YScaleMode", 3},
                {"Color" , ""},
                {"ShowCriticalOver" , false},
                {"ShowCriticalUnder" , false},
                {"StatMin" , false},
                {"StatMax" , false},
                {"StatMean" , false},
                {"StatStart" , false},
                {"StatEnd" , false},
                {"StatChange" , false},
                {"StatPrevLap" , false},
                {"StatEOS" , false},
                {"StatStdDev" , false},
                {"StatLap" , false},
                {"ErrorFilters" ,""},
                {"EventFilters" , ""},
                {"StatisticsToDisplay" , RENVINIX.Atlas.Api.Data.StatisticOption.Statistic },
            };


        /// <summary>
        /// Flags that are not stored as properties of their own but folded into the target named by
        /// the value; ShouldWeMergeProperty reads this table and MergeParameterProperties does the
        /// folding. StatPrevLap, StatEOS and StatLap map to StatisticsToDisplay but have no bit in
        /// StatisticsToDisplay(string), so they add no statistic to an existing entry.
        /// </summary>
        internal static readonly Dictionary<string, string> PropertiesToBeMerged = new Dictionary<string, string>
            {
                {"StatMin" , "StatisticsToDisplay"},
                {"StatMax" , "StatisticsToDisplay"},
                {"StatMean" , "StatisticsToDisplay"},
                {"StatStart" , "StatisticsToDisplay"},
                {"StatEnd" , "StatisticsToDisplay"},
                {"StatChange" , "StatisticsToDisplay"},
                {"StatEOS" , "StatisticsToDisplay"},
                {"StatStdDev" , "StatisticsToDisplay"},
                {"StatPrevLap" , "StatisticsToDisplay"},
                {"StatLap" , "StatisticsToDisplay"},
                {"ShowCriticalOver" , "ShowCriticalLimits"},
                {"ShowCriticalUnder" , "ShowCriticalLimits"},

            };

        /// <summary>
        /// Looks propertyName up in PropertiesToBeMerged: on a hit it returns true with the target
        /// name, otherwise false with an empty string. The lookup is case-sensitive, so statmin is
        /// not merged.
        /// </summary>
        internal static bool ShouldWeMergeProperty(string displayName, string propertyName, out string propertyToMergeTo)
        {
            propertyToMergeTo = string.Empty;
            bool shouldWeMerge = false;
            string value;

            if (PropertiesToBeMerged.TryGetValue(propertyName, out value))
            {
                propertyToMergeTo = value;
                shouldWeMerge = true;
            }

            return shouldWeMerge;
        }

        internal static void AddCriticalMaximumProperty(XElement properties)
        {
            // Copies the current value of the first WarningMaximum entry. That entry must exist
            // and every ModelProperty before it must have a PropertyName child, or the chained
            // Element calls throw NullReferenceException.
            string a9Value = properties.Descendants("ModelProperty")
                 .FirstOrDefault(x => x.Element("PropertyName").Value == ("WarningMaximum")).Element("CurrentValue").Value;

            // The synthetic option goes through the same conversion as an imported one, so the new
            // entry gets the full set of children; a copied value of 12.5 is typed xsd:double.
            var a9Option = new XElement("DisplayOption", new XAttribute("Name", ("CriticalMaximum")),
                                                            new XAttribute("Value", a9Value));

            var modelPropertyElement = new XElement("ModelProperty");

            AddParameterProperty(a9Option, modelPropertyElement, false);

            // Added unconditionally at the end of properties.
            properties.Add(modelPropertyElement);

        }

        internal static void AddCriticalMinimumProperty(XElement properties)
        {
            // Mirror of AddCriticalMaximumProperty using WarningMinimum, with the same requirement
            // that the WarningMinimum entry already exists.
            string a9Value = properties.Descendants("ModelProperty")
                  .FirstOrDefault(x => x.Element("PropertyName").Value == ("WarningMinimum")).Element("CurrentValue").Value;

            var a9Option = new XElement("DisplayOption", new XAttribute("Name", ("CriticalMinimum")),
                                                             new XAttribute("Value", a9Value));

            var modelPropertyElement = new XElement("ModelProperty");

            AddParameterProperty(a9Option, modelPropertyElement, false);

            properties.Add(modelPropertyElement);

        }

        /// <summary>
        /// Builds one ModelProperty in a fixed child order: CurrentValue with the raw text,
        /// CurrentValueByType, IsApplied and IsEdited both false, OriginalValueByType, then the
        /// mapped PropertyName. isYScaleVisible only matters for a YScaleLocation option.
        /// modelPropertyElement is filled but not attached, so the caller adds it to its parent.
        /// </summary>
        internal static void AddParameterProperty(XElement a9Option, XElement modelPropertyElement, bool isYScaleVisible = false)
        {
            // Both attributes are required; a missing Name or Value makes .Value throw
            // NullReferenceException.
            var name = a9Option.Attribute("Name").Value;
            var value = a9Option.Attribute("Value").Value;

            // CurrentValue keeps the imported text, even for YScaleLocation, because it is written
            // before any renaming below.
            modelPropertyElement.Add(
                //Value
                new XElement("CurrentValue", value)
                );
            // Options supplies the fallback, which ConvertTypeSpecificValue returns only when
            // value is null. With a Value attribute present, the text is converted instead.
            var convertedValue = ConvertTypeSpecificValue(name, value, Options.GetValueOrDefault(name));
            // A YScaleLocation option is stored as YScaleMode, and the converted location integer
            // becomes the text used for typing and for the original value. With isYScaleVisible
            // false, CurrentValueByType is 0 while OriginalValueByType keeps the location number,
            // because the second conversion parses that numeric text as a ParameterYScaleMode.
            if (name.ToUpper() == "YSCALELOCATION")
            {
                name = "YScaleMode";
                value = convertedValue.ToString();
                if (!isYScaleVisible)
                {
                    convertedValue = 0;
                }
            }

            // SetNodeTypeAttribute looks at the text and the name, not at convertedValue, so for
            // YScaleMode the numeric string gives xsd:int.
            var typeSpecificValue = new XElement("CurrentValueByType", convertedValue);
            SetNodeTypeAttribute(typeSpecificValue, name, value);
            modelPropertyElement.Add(typeSpecificValue);

            modelPropertyElement.Add(
                             //Default value
                             new XElement("IsApplied", false),
                             //Default value
                             new XElement("IsEdited", false)
                             );

            // Converted a second time rather than reusing convertedValue, so the hidden-scale zero
            // set above does not reach the original value.
            var originalTypeSpecificValue = new XElement("OriginalValueByType", ConvertTypeSpecificValue(name, value, Options.GetValueOrDefault(name)));
            SetNodeTypeAttribute(originalTypeSpecificValue, name, value);
            modelPropertyElement.Add(originalTypeSpecificValue);

            // The mapping is applied last, after conversion and typing have used the imported
            // name.
            var mappedName = GetMappedName(name);
            modelPropertyElement.Add(new XElement("PropertyName", mappedName));
        }

        /// <summary>
        /// Extension that reports whether source already holds a ModelProperty, at any depth, whose
        /// PropertyName text equals the new element's. The comparison is ordinal and
        /// case-sensitive, a null new element gives false, and every ModelProperty under source
        /// needs a PropertyName child.
        /// </summary>
        internal static bool ContainsModelProperty(this XElement source, XElement newModePropertyElement)
        {
            bool containsModelProperty = false;
            if (newModePropertyElement != null)
            {
                var parameterPropertyName = newModePropertyElement.Element("PropertyName").Value;
                foreach (var modelPropertyElement in source.Descendants("ModelProperty"))
                {
                    if (modelPropertyElement.Element("PropertyName").Value.Equals(parameterPropertyName))
                    {
                        containsModelProperty = true;
                        break;
                    }
                }
            }
            return containsModelProperty;
        }

        /// <summary>
        /// Turns option text into the value stored in CurrentValueByType. Enum names become their
        /// integer values, a few names get fixed tables, Color becomes an AtlasColor, and
        /// everything else returns the text itself, or defaultValue when the text is null. Enum
        /// cases go through ToEnum and throw on a name the enum does not define.
        /// </summary>
        internal static object ConvertTypeSpecificValue(string propertyName, string value, object defaultValue)
        {
            switch (propertyName)
            {
                // FirstCharToUpper is applied before each enum parse because Enum.Parse is
                // case-sensitive here.
                case "YScaleLocation":
                    return (int)ToEnum<YScaleLocation>(value.FirstCharToUpper());
                case "YScaleMode":
                    return (int)ToEnum<ParameterYScaleMode>(value.FirstCharToUpper());
                case "GridSize":
                    return (int)ToEnum<GridSize>(value.FirstCharToUpper());
                case "LegendPosition":
                    return (int)ToEnum<LegendPosition>(value.FirstCharToUpper());
                case "ParameterJustification":
                    return (int)ToEnum<ParameterJustification>(value.FirstCharToUpper());
                case "SelectedXAxisMode":
                    return (int)ToEnum<XAxisMode>(value.FirstCharToUpper());
                case "SampleMode":
                    return (int)ToEnum<SampleMode>(value.FirstCharToUpper());
                case "HighlightMode":
                    // The imported flag text selects the mode: true gives 3, anything else gives
                    // 0.
                    bool result;
                    if (bool.TryParse(value, out result))
                    {
                        return result ? 3 : 0;
                    }
                    return 0;
                // Distribution limits are truncated toward zero, so 12.7 gives 12 and -3.9 gives
                // -3. Text that the invariant-culture double parse rejects is passed to int.Parse,
                // which throws FormatException for non-numeric input.
                case "DistributionMinimum":
                case "DistributionMaximum":
                    double temp1;
                    if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out temp1))
                    {
                        return (int)temp1;
                    }
                    return int.Parse((value));
                // Low and High are matched before the enum parse and mapped to 1 and 2; any other
                // text must name a FilterType member.
                case "FilterType":
                    switch (value.FirstCharToUpper())
                    {
                        case "Low":
                            return 1;
                        case "High":
                            return 2;
                    }
                    return (int)ToEnum<FilterType>(value.FirstCharToUpper());
                case "Color":
                    return new AtlasColor(value);
                case "ValueFormatString":
                case "FormatString":
                    // Only the exact text %08X is replaced by Hex. Any other format string is
                    // returned unchanged as a string.
                    if (value.Equals("%08X"))
                    {
                        value = "Hex";
                    }
                    break;
                // Unknown line style names fall back to 0, the same result as Line.
                case "LineStyle":
                    switch (value.FirstCharToUpper())
                    {
                        case "Line":
                            return 0;
                        case "DashDash":
                            return 1;
                        case "DashDot":
                            return 2;
                        case "DotDot":
                            return 3;
                        default:
                            return 0;
                    }
                // LineWidth is translated from an index to a width and stays a string: 0 to 4 give
                // 1, 2, 3, 5 and 10. Any other number, such as 7, or non-numeric text is returned
                // as it was.
                case "LineWidth":
                    int a9Value;
                    if (int.TryParse(value, out a9Value))
                    {
                        switch (a9Value)
                        {
                            case 0:
                                value = "1";
                                break;
                            case 1:
                                value = "2";
                                break;
                            case 2:
                                value = "3";
                                break;
                            case 3:
                                value = "5";
                                break;
                            case 4:
                                value = "10";
                                break;
                        }
                    }
                    break;

            }
            // Reached by the cases that break and by names with no case. The fallback applies only
            // when value is null.
            return value ?? defaultValue;
        }

        /// <summary>
        /// Returns the NameMappings target, so HideTrace gives IsHidden, or the name itself when it
        /// has no mapping.
        /// </summary>
        internal static string GetMappedName(string name)
        {
            string mappedName;
            if (!NameMappings.TryGetValue(name, out mappedName))
            {
                return name;
            }
            return mappedName;
        }

        /// <summary>
        /// Finds the first ModelProperty named property and reports whether its CurrentValue
        /// converts to true; a missing entry gives false. Convert.ToBoolean accepts only true or
        /// false text in any letter case and throws FormatException on anything else, including an
        /// empty value.
        /// </summary>
        internal static bool IsPropertyCurrentValueTrue(XElement properties, string property)
        {
            bool result = false;
            var showCriticalElement = properties.Descendants("ModelProperty")
               .FirstOrDefault(x => x.Element("PropertyName").Value == property);

            if (showCriticalElement != null && Convert.ToBoolean(showCriticalElement.Element("CurrentValue").Value))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Variant of AddParameterProperty for options whose value is a set of child nodes rather
        /// than a Value attribute; it writes the same six children in the same order. The children
        /// are wrapped in an element named after the option, so the option name must be a valid XML
        /// name. That element's serialized XML text is what gets stored and converted.
        /// </summary>
        internal static void ProcessMultiProperty(XElement a9Option, XElement modelPropertyElement)
        {
            var name = a9Option.Attribute("Name").Value;

            //Get all the elements
            var value = new XElement(name);

            foreach (var item in a9Option.Nodes())
            {
                value.Add(item);
            }

            modelPropertyElement.Add(
                //Value
                new XElement("CurrentValue", value.ToString())
                );
            // Serialized XML is neither boolean nor numeric, so unless the name is in
            // IntPropertyNames it is typed xsd:string. ConvertTypeSpecificValue returns it as text
            // for names it has no case for.
            var typeSpecificValue = new XElement("CurrentValueByType", ConvertTypeSpecificValue(name, value.ToString(), Options.GetValueOrDefault(name)));
            SetNodeTypeAttribute(typeSpecificValue, name, value.ToString());
            modelPropertyElement.Add(typeSpecificValue);

            modelPropertyElement.Add(
                             //Default value
                             new XElement("IsApplied", false),
                             //Default value
                             new XElement("IsEdited", false)
                             );

            var originalTypeSpecificValue = new XElement("OriginalValueByType", ConvertTypeSpecificValue(name, value.ToString(), Options.GetValueOrDefault(name)));
            SetNodeTypeAttribute(originalTypeSpecificValue, name, value.ToString());
            modelPropertyElement.Add(originalTypeSpecificValue);

            var mappedName = GetMappedName(name);
            modelPropertyElement.Add(new XElement("PropertyName", mappedName));
        }

        /// <summary>
        /// Turns on warning limits by writing true into all three value children of the first
        /// ShowWarningLimits entry, so the current and original values agree. If no such entry
        /// exists, nothing is added, and an existing entry must already have those three children.
        /// </summary>
        internal static void SetShowWarningLimits(XElement properties)
        {
            var showWarningLimitsNode = properties.Descendants("ModelProperty")
               .FirstOrDefault(x => x.Element("PropertyName").Value == "ShowWarningLimits");

            if (showWarningLimitsNode != null)
            {

                showWarningLimitsNode.Element("CurrentValue").SetValue(true);
                showWarningLimitsNode.Element("CurrentValueByType").SetValue(true);
                showWarningLimitsNode.Element("OriginalValueByType").SetValue(true);
            }
        }

        /// <summary>
        /// Sets the xsi:type attribute, in the namespace from WorkbookImportHelper.Xsi, that says
        /// how to read CurrentValueByType or OriginalValueByType. The tests run in order and the
        /// first match wins: a name in StringPropertyNames, then text that parses as a boolean,
        /// then a name in IntPropertyNames or text that parses as an int, then an invariant-culture
        /// double, and string for everything else.
        /// </summary>
        private static void SetNodeTypeAttribute(XElement element, string propertyName, string a9Value)
        {
            if (element == null)
            {
                return;
            }

            // These rewrites only steer the type choice below and leave the element's content as
            // it was. GridSize and HighlightMode are forced to integer text because their
            // converted values are integers whatever the imported text, and LegendPosition is
            // checked under the name Position.
            switch (propertyName)
            {
                case "GridSize":
                    a9Value = "0";
                    break;
                case "HighlightMode":
                    a9Value = "3";
                    break;
                case "LegendPosition":
                    propertyName = "Position";
                    break;
                // Truncating 12.7 to 12 makes the text parse as an int, so the tag reads xsd:int
                // and matches the integer that ConvertTypeSpecificValue produces. Left as 12.7, it
                // would be typed xsd:double.
                case "DistributionMinimum":
                case "DistributionMaximum":
                    double tempValue;
                    if (double.TryParse(a9Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempValue))
                    {
                        a9Value = ((int)tempValue).ToString();
                    }
                    break;
            }

            string type;
            bool tempBool;
            int tempInt;
            double tempDouble;
            // The string check comes first, so a DisplayName of 42 or true is still tagged
            // xsd:string.
            if (StringPropertyNames.Contains(propertyName))
            {
                type = "xsd:string";
            }
            else if (bool.TryParse(a9Value, out tempBool))
            {
                type = "xsd:boolean";
            }
            else if (IntPropertyNames.Contains(propertyName) || int.TryParse(a9Value, out tempInt))
            {
                type = "xsd:int";
            }
            else if (double.TryParse(a9Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tempDouble))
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
        /// Folds one flag option into the property named propertyToMergeTo within
        /// propertiesElement. It updates an existing entry or creates one with
        /// AddParameterProperty. The flag's Value must be true or false text, since
        /// Convert.ToBoolean throws on anything else, and targets other than StatisticsToDisplay
        /// and ShowCriticalLimits do nothing.
        /// </summary>
        internal static void MergeParameterProperties(string propertyToMergeTo, XElement propertyToMerge, XElement propertiesElement)
        {
            bool elementExists = false;

            string propertyName = propertyToMerge.Attribute("Name").Value;
            string propertyValue = propertyToMerge.Attribute("Value").Value;

            switch (propertyToMergeTo)
            {
                //Merge to StatisticsToDisplay
                case "StatisticsToDisplay":
                    //Loop through model properties to get the StatisticsToDisplay
                    foreach (var modelPropertyElement in propertiesElement.Descendants("ModelProperty"))
                    {
                        // Every matching entry is updated, not just the first, and a false flag
                        // leaves them unchanged.
                        if (modelPropertyElement.Element("PropertyName").Value.Equals(propertyToMergeTo))
                        {
                            elementExists = true;
                            //Update with the boolean value
                            if (Convert.ToBoolean(propertyValue))
                            {
                                // Flags with no statistic bit, such as StatLap, map to Statistic
                                // and leave the entry alone.
                                var statType = StatisticsToDisplay(propertyName);
                                if (statType != RENVINIX.Atlas.Api.Data.StatisticOption.Statistic)
                                {
                                    var statsToDisplayValue = modelPropertyElement.Element("CurrentValue").Value;

                                    // CurrentValue must hold a StatisticOption name or number that
                                    // Enum.Parse accepts, as the entry created below does. XOR
                                    // toggles the statistic's bit, and the result is written back
                                    // as the enum's text to both current children, leaving
                                    // OriginalValueByType untouched.
                                    var temp = (RENVINIX.Atlas.Api.Data.StatisticOption)Enum.Parse(typeof(RENVINIX.Atlas.Api.Data.StatisticOption), statsToDisplayValue);

                                    temp ^= statType;
                                    modelPropertyElement.Element("CurrentValue").Value = temp.ToString();
                                    modelPropertyElement.Element("CurrentValueByType").Value = temp.ToString();
                                }

                            }

                        }

                    }

                    // if the element doesn't exist and the bool is true then we need to add it
                    if (!elementExists && Convert.ToBoolean(propertyValue))
                    {
                        // A true flag with no existing entry creates one whose value is the
                        // statistic itself, so StatMin gives Minimum. A false flag creates
                        // nothing, so the property appears only after some flag is true.
                        var newModePropertyElement = new XElement("ModelProperty");

                        // The temporary element stands in for an imported option so
                        // AddParameterProperty can build the entry; its element name is not read.
                        var editedPropertyDisplayOption = new XElement("tempProperty");

                        editedPropertyDisplayOption.Add(new XAttribute("Name", propertyToMergeTo));

                        //Get the bool value and set its currentValue to the enum value
                        var value = StatisticsToDisplay(propertyName);

                        // The attribute holds the enum as its name text, which the branch above
                        // later parses back with Enum.Parse.
                        editedPropertyDisplayOption.Add(new XAttribute("Value", value));

                        AddParameterProperty(editedPropertyDisplayOption, newModePropertyElement, false);

                        propertiesElement.Add(newModePropertyElement);

                    }
                    break;
                case "ShowCriticalLimits":
                    //Loop through model properties to get the ShowCriticalLimits
                    foreach (var modelPropertyElement in propertiesElement.Descendants("ModelProperty"))
                    {
                        // Updates only raise the flag: a true value writes true into CurrentValue
                        // and CurrentValueByType, and a false value leaves them. With
                        // ShowCriticalOver False followed by ShowCriticalUnder True, the result is
                        // true.
                        if (modelPropertyElement.Element("PropertyName").Value.Equals(propertyToMergeTo))
                        {
                            elementExists = true;
                            var results = Convert.ToBoolean(propertyValue);
                            //Update with the boolean value
                            if (results)
                            {
                                modelPropertyElement.Element("CurrentValue").Value = results.ToString().ToLower();
                                modelPropertyElement.Element("CurrentValueByType").Value = results.ToString().ToLower();
                            }
                        }

                    }

                    // if the element doesn't exist we need to add it
                    if (!elementExists)
                    {
                        // Unlike statistics, the entry is created even for a false flag and
                        // carries the imported text, so the first of ShowCriticalOver and
                        // ShowCriticalUnder to arrive always creates ShowCriticalLimits.
                        var newModePropertyElement = new XElement("ModelProperty");

                        var editedPropertyDisplayOption = new XElement("tempProperty");

                        editedPropertyDisplayOption.Add(new XAttribute("Name", propertyToMergeTo));

                        editedPropertyDisplayOption.Add(new XAttribute("Value", propertyValue));

                        AddParameterProperty(editedPropertyDisplayOption, newModePropertyElement, false);

                        propertiesElement.Add(newModePropertyElement);

                    }
                    break;
            }
        }

        /// <summary>
        /// Maps a Stat flag name to its single StatisticOption. StatPrevLap, StatEOS, StatLap and
        /// any other name return Statistic, which MergeParameterProperties treats as no bit to
        /// toggle.
        /// </summary>
        private static RENVINIX.Atlas.Api.Data.StatisticOption StatisticsToDisplay(string propertyToMerge)
        {
            switch (propertyToMerge)
            {
                case "StatMin":
                    return RENVINIX.Atlas.Api.Data.StatisticOption.Minimum;
                case "StatMax":
                    return RENVINIX.Atlas.Api.Data.StatisticOption.Maximum;
                case "StatMean":
                    return RENVINIX.Atlas.Api.Data.StatisticOption.Mean;
                case "StatStart":
                    return RENVINIX.Atlas.Api.Data.StatisticOption.Start;
                case "StatEnd":
                    return RENVINIX.Atlas.Api.Data.StatisticOption.End;
                case "StatChange":
                    return RENVINIX.Atlas.Api.Data.StatisticOption.Chg;
                case "StatStdDev":
                    return RENVINIX.Atlas.Api.Data.StatisticOption.StdDev;
            }
            return RENVINIX.Atlas.Api.Data.StatisticOption.Statistic;
        }

        /// <summary>
        /// Parses an enum member name, or a numeric string, with Enum.Parse, which is
        /// case-sensitive and throws ArgumentException for text that matches no member. The result
        /// is cast to T for the caller's int conversion.
        /// </summary>
        private static T ToEnum<T>(string str)
        {
            return (T)Enum.Parse(typeof(T), str);
        }
    }
}
