/*
 * Helpers for workbook XML import: a lookup of ModelProperty elements by name, the XML Schema
 * instance namespace, and a fixed set of property names.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import;

internal static class WorkbookImportHelper
{
    internal static bool ContainsModelProperty(this XElement source, XElement newModePropertyElement)
    {
        bool found = false;
        // Both elements must have a PropertyName child, or reading Value throws
        // NullReferenceException; names compare ordinally and case-sensitively, and the search
        // stops at the first match.
        string properyName = newModePropertyElement.Element("PropertyName").Value;
        foreach (XElement element in source.Descendants("ModelProperty"))
        {
            if (element.Element("PropertyName").Value.Equals(properyName))
            {
                found = true;
                break;
            }
        }

        return found;
    }

    internal static readonly XNamespace Xsi = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");

    /// <summary>
    /// Membership checks use the default case-sensitive string comparer.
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
}
