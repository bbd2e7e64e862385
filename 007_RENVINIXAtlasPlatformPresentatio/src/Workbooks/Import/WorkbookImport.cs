/*
 * Converts serialized Atlas 9 workbooks, pages and single displays into Atlas 10 XML. It walks the
 * source tree and builds a new XDocument element by element, and hands per-property conversion to
 * helper classes. A workbook import fills the skeleton built by the constructor, then runs pages,
 * displays, display options and parameters. Each level adds Guid, Identity and ParentIdentity
 * elements that link a child to its parent. ProcessDisplay sets currentDisplayType before any
 * property or parameter of that display is converted, so displays are processed one at a time. The
 * finished workbook is checked against an embedded Atlas 10 schema before filters are appended.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Interfaces.Import;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
    /// <summary>
    /// One instance holds a single Atlas 10 workbook document for its lifetime. ImportWorkbookXml
    /// writes into the document the constructor built, while display and page imports each build a
    /// fresh document of their own.
    /// </summary>
    internal sealed class WorkbookImport : IWorkbookImport
    {
        // The XMLNS URIs for the Workbook elements
        private readonly XNamespace xsi = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
        /// <summary>
        /// Built once in the constructor and filled in place by ImportWorkbookXml and ProcessPages,
        /// so its title, pages and filters belong to this instance.
        /// </summary>
        private readonly XDocument a10Workbook;
        /// <summary>
        /// Atlas 10 display type chosen by ProcessDisplay, for example "Scatter" becomes
        /// "Scatterplot". The display and parameter property helpers,
        /// ModifyParametersBasedOffExistingParameters and SetDisplayPropertyZAxis read it, so it
        /// always names the display currently being converted.
        /// </summary>
        private string currentDisplayType = string.Empty;
        private readonly LayoutHelper layoutHelper;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Created only in ImportWorkbookXml. ProcessDisplayProperties calls it whenever an option
        /// value is MULTI, and skips it when no decoder exists, as for a single display or page
        /// import.
        /// </summary>
        private A9ToA10FilterDecoder? a9ToA10FilterDecoder;
        /// <summary>
        /// Reset at the start of each ProcessParameterProperties call and read by
        /// AddCachedYScaleLocationProperty. It is a field so that the helper sees the visibility
        /// found while looping over the options.
        /// </summary>
        private bool isYScaleVisible;

        /// <summary>
        /// Builds the empty workbook skeleton that ImportWorkbookXml later fills. Its child
        /// elements are created here so later steps can find them by name instead of creating them.
        /// </summary>
        public WorkbookImport(ILogger logger, ISignalBus signalBus)
        {
            this.logger = logger;
            this.signalBus = signalBus;

            var xmlns = XNamespace.Get("http://www.w3.org/2001/XMLSchema");
            layoutHelper = new LayoutHelper();

            // Create the workbook XML document and add in relevant elements for the document
            a10Workbook = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XElement("Workbook",
                    new XAttribute(XNamespace.Xmlns + "xsi", xsi),
                    new XAttribute(XNamespace.Xmlns + "xsd", xmlns)));
            // Root is created on the line above as "Workbook", so this lookup finds it. The early
            // return would leave the skeleton without any children.
            var workbookElement = a10Workbook.Element("Workbook");
            if (workbookElement == null)
            {
                signalBus.SendStatusMessage("Failed to create workbook.", StatusMessageState.ok);
                logger.Error("Failed to create workbook.");
                return;
            }
            // Later steps depend on these names. ImportWorkbookXml fills Title and Filename and
            // appends filters to Properties, ProcessPages appends to Pages, and the first page's
            // identity is written into SerializedLayout.
            workbookElement.Add(new XElement("Guid", Guid.NewGuid()));
            workbookElement.Add(new XElement("Identity", "Workbook"));
            workbookElement.Add(new XElement("IsRoot", false));
            workbookElement.Add(new XElement("ParentIdentity"));
            workbookElement.Add(new XElement("Properties"));
            // The workbook layout comes from the "DefaultWorkbook" layout. ProcessPages later
            // replaces any "[PageSerializationIdPlaceHolder]" text in it with the first page's
            // identity.
            workbookElement.Add(new XElement("SerializedLayout", layoutHelper.GetDisplayDocLayoutForLayout("DefaultWorkbook")));
            workbookElement.Add(new XElement("Title"));
            workbookElement.Add(new XElement("Parameters"));
            workbookElement.Add(new XElement("Displays"));
            workbookElement.Add(new XElement("IsActive", true));
            workbookElement.Add(new XElement("CompositeSessionContainerModels"));
            workbookElement.Add(new XElement("Filename"));
            workbookElement.Add(new XElement("IsCompatible", true));
            // Both timestamps are taken when the instance is created, not when an import runs.
            workbookElement.Add(new XElement("LastAccessTime", DateTime.Now));
            workbookElement.Add(new XElement("LastWriteTime", DateTime.Now));
            workbookElement.Add(new XElement("Pages"));
        }

        /// <summary>
        /// Converts one Atlas 9 display on its own. No page element is passed, so the display gets
        /// no ParentIdentity and no page layout placeholder is filled. It also overwrites
        /// currentDisplayType on this instance.
        /// </summary>
        public string ImportDisplayXml(string a9DisplayXml)
        {
            // XElement.Parse throws XmlException on malformed input, and nothing here catches it.
            var a9Display = XElement.Parse(a9DisplayXml);

            XNamespace xmlns = XNamespace.Get("http://www.w3.org/2001/XMLSchema");

            // Create the new XML document for ATLAS 10 and add in relevant elements
            var a10Display = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XElement("Display",
                    new XAttribute(XNamespace.Xmlns + "xsi", xsi),
                    new XAttribute(XNamespace.Xmlns + "xsd", xmlns)));

            // ProcessDisplay appends every display element directly to the new document's root.
            ProcessDisplay(a9Display, a10Display.Root, null);

            return a10Display.ToString();
        }
        
        /// <summary>
        /// Converts one Atlas 9 page with all of its displays into a standalone Atlas 10 page
        /// document.
        /// </summary>
        public string ImportPageXml(string a9PageXml)
        {
            var a9Page = XElement.Parse(a9PageXml);

            var xmlns = XNamespace.Get("http://www.w3.org/2001/XMLSchema");

            // Create the new XML document for ATLAS 10 and add in relevant elements
            var a10Page = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XElement("Page",
                    new XAttribute(XNamespace.Xmlns + "xsi", xsi),
                    new XAttribute(XNamespace.Xmlns + "xsd", xmlns)));

            // ProcessPage fills and returns the same root element. The five elements below are
            // appended after its Displays element, with the values ProcessPages gives the first
            // page of a workbook.
            var processedPageElement = ProcessPage(a9Page, a10Page.Root);
            processedPageElement.Add(new XElement("IsActive", true));
            processedPageElement.Add(new XElement("CompositeSessionContainerSetNumber", 0));
            processedPageElement.Add(new XElement("Index", 0));
            processedPageElement.Add(new XElement("IsPinned", false));
            processedPageElement.Add(new XElement("IsVisible", true));

            return a10Page.ToString();
        }

        /// <summary>
        ///     Import the a9 data into output to create an ATLAS 10 XML document
        /// </summary>
        /// <param name="a9WorkbookXml">Atlas 9 serialized Workbook</param>
        /// <returns>serialized ATLAS 10 Workbook</returns>
        public string ImportWorkbookXml(string a9WorkbookXml)
        {
            // Malformed input throws from Parse here, before the workbook document has been
            // touched.
            var a9Workbook = XElement.Parse(a9WorkbookXml);

            // Create the title and workbook elements based from the filename
            var fileName = a9Workbook.AncestorsAndSelf().First().FirstAttribute.Value;
            a10Workbook.XPathSelectElement("//Workbook/Title").Value = fileName;
            a10Workbook.XPathSelectElement("//Workbook/Filename").Value = fileName + ".xml";

            // A new decoder is created for each workbook import and replaces any earlier one.
            // ProcessDisplayProperties feeds it every MULTI display property while pages are
            // processed.
            a9ToA10FilterDecoder = new A9ToA10FilterDecoder(a9Workbook, a10Workbook);

            // Each Atlas 9 page is converted and appended under Workbook/Pages before validation
            // runs.
            ProcessPages(a9Workbook);

            var workbookInvalid = false;

            if (a10Workbook?.Root != null)
            {
                // Only the root element's markup is validated, so the XML declaration is not part
                // of what the schema sees.
                workbookInvalid = !IsValidAtlas10Workbook(a10Workbook.Root.ToString());
            }

            if (workbookInvalid)
            {
                signalBus.SendStatusMessage("Failed to import workbook.", StatusMessageState.ok);
                logger.Error("Failed to import workbook.");
                // On failure the caller gets an empty string, but the pages already appended stay
                // in this instance's document.
                return string.Empty;
            }

            // Filters are appended to the workbook Properties only after validation, so they are
            // not checked against the schema.
            a9ToA10FilterDecoder.GetFilters().ToList().ForEach(filter =>
            {
                a10Workbook.Root.Element("Properties").Add(filter);
            });

            signalBus.SendStatusMessage("Imported workbook validated as ATLAS 10 Workbook.",
                StatusMessageState.ok);
            logger.Error("Imported workbook validated as ATLAS 10 Workbook.");

            return a10Workbook?.ToString();
        }

        /// <summary>
        ///     Validate whether the XML document is valid against the Atlas 10 schema definitions. Check specifically that the
        ///     root element is a Workbook element
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>true/false</returns>
        public bool IsValidAtlas10Workbook(string xml)
        {
            // Starts true and is cleared by the validation handler or by any exception. Every
            // check in the method ends at this one result.
            var valid = true;

            try
            {
                var xmlDocument = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities referenced by
                // the input.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xml);
                // A root other than Workbook is rejected here, before the schema is loaded.
                if (xmlDocument.DocumentElement != null && xmlDocument.DocumentElement.Name != "Workbook")
                {
                    return false;
                }

                // The schema is an embedded resource. If the name does not match, the stream is
                // null, XmlReader.Create throws, and the catch below turns that into false.
                using (Stream stream =
                       Assembly.GetExecutingAssembly().GetManifestResourceStream(
                           "RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import.Atlas10Workbook.xsd"))
                {
                    using (var xmlReader = XmlReader.Create(stream))
                    {
                        var xmlSchemaSet = new XmlSchemaSet();
                        // Passing null as the namespace makes the schema set use the target
                        // namespace declared inside the schema itself.
                        xmlSchemaSet.Add(null, xmlReader);

                        var xmlReaderSettings = new XmlReaderSettings
                        {
                            ValidationType = ValidationType.Schema,
                            Schemas = xmlSchemaSet
                        };
                        // Each reported problem clears valid without stopping the read, so every
                        // validation message from one pass is logged.
                        xmlReaderSettings.ValidationEventHandler += (s, e) =>
                        {
                            valid = false;
                            logger.Error("Atlas 10 schema validation message: {0}", e.Message);
                        };

                        var reader = XmlReader.Create(new StringReader(xml), xmlReaderSettings);
                        signalBus.SendStatusMessage("Validating Atlas 10 workbook...",
                            StatusMessageState.ok);
                        // Reading to the end is what drives schema validation. The content itself
                        // is discarded.
                        while (reader.Read())
                        {
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Malformed XML, a missing resource or an unreadable schema all end here and count
                // as invalid.
                logger.Error("Encountered an exception while deserializing ATLAS 10 XML", e);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Works like IsValidAtlas10Workbook but requires an Atlas9Workbook root, validates against
        /// the embedded Atlas 9 schema and logs schema messages at Debug level.
        /// </summary>
        public bool IsValidAtlas9Workbook(string xml)
        {
            var valid = true;

            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xml);
                if (xmlDocument.DocumentElement != null &&
                    xmlDocument.DocumentElement.Name != "Atlas9Workbook")
                {
                    return false;
                }

                using (Stream? stream =
                       Assembly.GetExecutingAssembly().GetManifestResourceStream(
                           "RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import.Atlas9Workbook.xsd"))
                {
                    using (var xmlReader = XmlReader.Create(stream))
                    {
                        var xmlSchemaSet = new XmlSchemaSet();
                        xmlSchemaSet.Add(null, xmlReader);

                        var xmlReaderSettings = new XmlReaderSettings
                        {
                            ValidationType = ValidationType.Schema,
                            Schemas = xmlSchemaSet
                        };
                        xmlReaderSettings.ValidationEventHandler += (s, e) =>
                        {
                            valid = false;
                            logger.Debug("Atlas 9 schema validation message: {0}", e.Message);
                        };

                        var reader = XmlReader.Create(new StringReader(xml), xmlReaderSettings);
                        signalBus.SendStatusMessage("Validating Atlas 9 workbook...",
                            StatusMessageState.ok);
                        while (reader.Read())
                        {
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Encountered an exception while deserializing ATLAS 9 XML", e);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Builds one ParameterModel from an Atlas 9 parameter and appends it to the given
        /// Parameters element.
        /// </summary>
        private void AddParameters(XElement a9DisplayParameter, XElement parametersElement,
            XElement displayElement)
        {
            var guid = Guid.NewGuid();

            var a10ParameterModel = new XElement("ParameterModel");
            a10ParameterModel.Add(new XElement("Guid", guid));
            a10ParameterModel.Add(new XElement("IsRoot", false));
            // The model's parent is the display's Identity, not the parameter set that contains
            // it. The display element must already carry an Identity.
            a10ParameterModel.Add(new XElement("ParentIdentity", displayElement.Element("Identity").Value));
            a10ParameterModel.Add(new XElement("Properties"));
            // Properties are converted before Title and Identifier are appended, so they come
            // first among the model's children.
            ProcessParameterProperties(a9DisplayParameter, a10ParameterModel, "ParameterOption");

            parametersElement.Add(a10ParameterModel);
            a10ParameterModel.Add(new XElement("Title"));
            a10ParameterModel.Add(new XElement("Identifier",
                ApplyAtlas9FunctionIdentifierConversion(a9DisplayParameter.Attribute("Identifier").Value)));
        }

        /// <summary>
        /// Wraps each Atlas 9 parameter in its own ParameterSetModel holding exactly one
        /// ParameterModel, so a display with three parameters gets three sets.
        /// </summary>
        private void AddParameterSets(XElement a9DisplayParameter, XElement parameterSetsElement,
            XElement displayElement, int index)
        {
            var guid = Guid.NewGuid();

            var parameterSet = new XElement("ParameterSetModel");
            parameterSet.Add(new XElement("Guid", guid));
            parameterSet.Add(new XElement("IsRoot", false));
            parameterSet.Add(new XElement("ParentIdentity", displayElement.Element("Identity").Value));
            parameterSet.Add(new XElement("Properties"));

            var parameters = new XElement("Parameters");
            AddParameters(a9DisplayParameter, parameters, displayElement);
            parameterSet.Add(parameters);

            // The set and its single model carry the same converted identifier.
            parameterSet.Add(new XElement("Identifier",
                ApplyAtlas9FunctionIdentifierConversion(a9DisplayParameter.Attribute("Identifier").Value)));
            parameterSetsElement.Add(parameterSet);
        }

        /// <summary>
        /// Only an identifier ending in ":FDL" (ordinal, so case-sensitive) is converted.
        /// "vCar:FDL" becomes "vCar:Functions", and "vCar:fdl" is returned unchanged. Replace
        /// changes every occurrence, so "a:FDL:FDL" becomes "a:Functions:Functions".
        /// </summary>
        private string ApplyAtlas9FunctionIdentifierConversion(string parameterIdentifier)
        {
            if (!parameterIdentifier.EndsWith(":FDL", StringComparison.Ordinal))
            {
                return parameterIdentifier;
            }
            
            return parameterIdentifier.Replace(":FDL", ":Functions");
        }

        /// <summary>
        /// Called once per display in processing order. It writes that display's identity into the
        /// page layout text through ReplaceFirst with the display placeholder token.
        /// </summary>
        private void AssignPageWithDisplayIdentifier(XElement pageSerializedLayoutElement, XElement identityElement)
        {
            pageSerializedLayoutElement.Value = pageSerializedLayoutElement.Value
                .ReplaceFirst("[DisplaySerializationIdPlaceHolder]", identityElement.Value!);
        }

        /// <summary>
        /// string.Replace substitutes every "[PageSerializationIdPlaceHolder]" in the workbook
        /// layout with the given page identity.
        /// </summary>
        private void AssignWorkbookWithActivePageIdentifier(XElement workbookSerializedLayoutElement,
            XElement identityElement)
        {
            workbookSerializedLayoutElement.Value = workbookSerializedLayoutElement.Value.Replace(
                "[PageSerializationIdPlaceHolder]",
                identityElement.Value!);
        }

        /// <summary>
        /// Adjusts parameter properties after all options are converted, based on the display type
        /// of the display being processed. Display types not listed here are left unchanged.
        /// </summary>
        private void ModifyParametersBasedOffExistingParameters(XElement properties)
        {
            switch (currentDisplayType)
            {
                case "BarDisplay":
                case "NumericDisplay":
                case "SummaryDisplay":
                {
                    // Critical maximum and minimum properties are added only when
                    // ShowCriticalLimits is currently true.
                    if (ParameterPropertiesHelper.IsPropertyCurrentValueTrue(properties, "ShowCriticalLimits"))
                    {
                        ParameterPropertiesHelper.AddCriticalMaximumProperty(properties);
                        ParameterPropertiesHelper.AddCriticalMinimumProperty(properties);
                    }

                    // For bar, numeric and summary displays the warning limits are set whatever
                    // ShowCriticalLimits holds.
                    ParameterPropertiesHelper.SetShowWarningLimits(properties);
                }
                    break;
                case "Scatterplot":
                case "Waveform":
                {
                    if (ParameterPropertiesHelper.IsPropertyCurrentValueTrue(properties, "ShowCriticalLimits"))
                    {
                        ParameterPropertiesHelper.AddCriticalMaximumProperty(properties);
                        ParameterPropertiesHelper.AddCriticalMinimumProperty(properties);
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Converts one Atlas 9 display into the given Atlas 10 Display element and returns that
        /// same element. pageElement is null for a standalone display import.
        /// </summary>
        private XElement ProcessDisplay(XElement a9Display, XElement displayElement, XElement pageElement)
        {
            var guid = Guid.NewGuid();
            var a9DisplayTypeString = a9Display.Attribute("DisplayType").Value;
            var displayName = a9Display.Attribute("Name").Value;
            signalBus.SendStatusMessage($"Importing Display {displayName}", StatusMessageState.ok);
            logger.Information($"Importing Display {displayName}");

            // Maps the Atlas 9 DisplayType attribute to an Atlas 10 type. Any value not listed,
            // including a case difference such as "bar", becomes "PlaceholderDisplay".
            switch (a9DisplayTypeString)
            {
                case "Waveform":
                    currentDisplayType = "Waveform";
                    break;
                case "Scatter":
                    currentDisplayType = "Scatterplot";
                    break;
                case "Event":
                    currentDisplayType = "EventDisplay";
                    break;
                case "Error":
                    currentDisplayType = "ErrorDisplay";
                    break;
                case "Numeric":
                    currentDisplayType = "NumericDisplay";
                    break;
                case "Circuit":
                    currentDisplayType = "CircuitDisplay";
                    break;
                case "Bar":
                    currentDisplayType = "BarDisplay";
                    break;
                case "Bit":
                    currentDisplayType = "BitDisplay";
                    break;
                case "Map":
                    currentDisplayType = "SurfaceMapDisplay";
                    break;
                case "Summary":
                    currentDisplayType = "SummaryDisplay";
                    break;
                case "Histogram":
                    currentDisplayType = "HistogramDisplay";
                    break;
                case "LoadMap":
                    currentDisplayType = "LoadMapDisplay";
                    break;
                default:
                    currentDisplayType = "PlaceholderDisplay";
                    break;
            }

            displayElement.Add(new XElement("Guid", guid));
            // The identity is the type name followed by the Guid in "N" format, 32 hex digits
            // without hyphens, for example "Waveform" plus those digits.
            displayElement.Add(new XElement("Identity", currentDisplayType + guid.ToString("N")));

            if (pageElement != null)
            {
                var layout = pageElement.Element("SerializedLayout").Value;
                pageElement.Element("SerializedLayout").SetValue(layout);
            }

            displayElement.Add(new XElement("IsRoot", false));
            // Only displays inside a page get a ParentIdentity, which is the page's Identity.
            if (pageElement != null)
            {
                displayElement.Add(new XElement("ParentIdentity", pageElement.Element("Identity").Value));
            }

            // Properties must exist before ProcessDisplayProperties runs, because it looks the
            // element up by name.
            displayElement.Add(new XElement("Properties"));
            if (pageElement != null)
            {
                // Fills the next display placeholder in the page's SerializedLayout with this
                // display's identity, tying layout slots to displays in document order.
                AssignPageWithDisplayIdentifier(pageElement.Element("SerializedLayout"),
                    displayElement.Element("Identity"));
            }

            ProcessDisplayProperties(a9Display, displayElement, "DisplayOption");
            displayElement.Add(new XElement("Title", displayName));
            displayElement.Add(new XElement("CompositeSessionContainerSetNumber", 0));
            displayElement.Add(new XElement("DisplayType", currentDisplayType));
            displayElement.Add(new XElement("IsActive", false));

            // Parameters are converted after the display properties, with currentDisplayType still
            // set to this display's type.
            ProcessDisplayParameters(a9Display, displayElement);

            // Axis colours can only be swapped once ParameterSets exist, so this runs last.
            if (currentDisplayType == "Scatterplot")
            {
                SwapAxisColours(displayElement);
            }

            return displayElement;
        }

        /// <summary>
        /// Collects one ParameterSetModel per Atlas 9 parameter into a single ParameterSets
        /// element. The element is attached to the display after the loop.
        /// </summary>
        private void ProcessDisplayParameters(XElement a9Display, XElement displayElement)
        {
            var parameterSets = new XElement("ParameterSets");
            var index = 0;
            // Descendants returns Parameter elements at any depth under the display, in document
            // order.
            var a9DisplayParameters = a9Display.Descendants("Parameter");
            foreach (var a9DisplayParameter in a9DisplayParameters)
            {
                var displayName = a9DisplayParameter.Attribute("Name").Value;
                signalBus.SendStatusMessage($"Importing Parameter {displayName}", StatusMessageState.ok);
                AddParameterSets(a9DisplayParameter, parameterSets, displayElement, index);
                index++;
            }

            displayElement.Add(parameterSets);
        }

        /// <summary>
        /// Converts each Atlas 9 display option into the display's Properties. Each option is
        /// checked in turn for being ignored, being MULTI, or being merged, and otherwise it is
        /// added directly.
        /// </summary>
        private void ProcessDisplayProperties(XElement element, XElement parentElement,
            string optionNodeName)
        {
            // Read once before the loop, so the display's Identity must already exist; it keys
            // MULTI properties for the filter decoder.
            var identity = parentElement.Element("Identity").Value;

            var a9DisplayOptions = element.Descendants(optionNodeName);
            foreach (var a9DisplayOption in a9DisplayOptions)
            {
                var propertyName = a9DisplayOption.Attribute("Name").Value;
                // The ignore check comes first, so an ignored option is skipped even when its
                // value is MULTI.
                if (DisplayPropertiesHelper.ShouldWeIgnoreProperty(currentDisplayType, propertyName))
                {
                    continue;
                }

                var properties = parentElement.Element("Properties");
                var a10DisplayModelProperty = new XElement("ModelProperty");

                // The comparison is case-insensitive, so "Multi" and "multi" also take this
                // branch.
                if (a9DisplayOption.Attribute("Value").Value.ToUpper() == "MULTI")
                {
                    DisplayPropertiesHelper.ProcessMultiProperty(currentDisplayType, a9DisplayOption, a10DisplayModelProperty);
                    properties?.Add(a10DisplayModelProperty);
                    // The null-conditional call skips filter collection when no decoder has been
                    // created on this instance.
                    a9ToA10FilterDecoder?.AddDisplayModelProperty(identity, a10DisplayModelProperty);
                    continue;
                }

                // A merged option is folded into an existing property by the helper and produces
                // no ModelProperty of its own.
                if (DisplayPropertiesHelper.ShouldWeMergeProperty(currentDisplayType, propertyName, out var toMergePropertyName))
                {
                    DisplayPropertiesHelper.MergeDisplayProperties(currentDisplayType, toMergePropertyName, a9DisplayOption, properties);
                    continue;
                }
                    
                DisplayPropertiesHelper.AddDisplayProperty(currentDisplayType, a9DisplayOption, properties);
            }
        }

        /// <summary>
        /// Converts every Display element found at any depth under the page and appends each result
        /// to the Displays element.
        /// </summary>
        private void ProcessDisplays(XElement a9Page, XElement displaysElement, XElement pageElement)
        {
            var a9Displays = a9Page.Descendants("Display");
            foreach (var a9Display in a9Displays)
            {
                var a10Display = new XElement("Display");
                a10Display = ProcessDisplay(a9Display, a10Display, pageElement);
                displaysElement.Add(a10Display);
            }
        }

        private XElement ProcessPage(XElement a9Page, XElement pageElement)
        {
            // The page layout is chosen from the number of displays. That count uses the same
            // Descendants query as ProcessDisplays, so it matches the number of displays
            // converted.
            var displayCount = a9Page.Descendants("Display").Count();
            var serializedLayout =
                layoutHelper.DisplayCountToLayout(displayCount, 0);
            var a10PageSerializedLayout = layoutHelper.GetDisplayDocLayoutForLayout(serializedLayout);

            var displayName = a9Page.Attribute("Title").Value;
            signalBus.SendStatusMessage("Importing Page " + displayName, StatusMessageState.ok);
            logger.Information("Importing Page " + displayName);

            var guid = Guid.NewGuid();
            pageElement.Add(new XElement("Guid", guid));
            // Page identities are "Page" followed by the Guid in "N" format.
            pageElement.Add(new XElement("Identity", "Page" + guid.ToString("N")));
            pageElement.Add(new XElement("IsRoot", false));
            // Matches the Identity "Workbook" the constructor gives the workbook element.
            pageElement.Add(new XElement("ParentIdentity", "Workbook"));
            pageElement.Add(new XElement("Properties"));
            pageElement.Add(new XElement("SerializedLayout", a10PageSerializedLayout));
            pageElement.Add(new XElement("Title", displayName));
            pageElement.Add(new XElement("Parameters"));
            var displaysElement = new XElement("Displays");
            // Displays are processed after SerializedLayout is added, because ProcessDisplay
            // writes display identities into it. The Displays element is attached afterwards.
            ProcessDisplays(a9Page, displaysElement, pageElement);
            pageElement.Add(displaysElement);
            return pageElement;
        }

        /// <summary>
        /// Converts every Atlas 9 Page at any depth under the workbook and appends each one to the
        /// workbook's Pages element, numbered from zero.
        /// </summary>
        private void ProcessPages(XElement a9WorkbookElement)
        {
            var workbookElement = a10Workbook.Element("Workbook");
            if (workbookElement == null) return;

            var pageElements = workbookElement.Element("Pages");
            if (pageElements == null || pageElements.IsEmpty)
            {
                logger.Information("Atlas 9 Import: Pages Element is null or IsEmpty");
            }

            signalBus.SendStatusMessage($"Importing {pageElements.Nodes().Count()} Pages", StatusMessageState.ok);
            logger.Information($"Importing {pageElements.Nodes().Count()} Pages");
            var index = 0;
            var a9Pages = a9WorkbookElement.Descendants("Page");
            foreach (var a9Page in a9Pages)
            {
                var a10Page = new XElement("Page");
                a10Page = ProcessPage(a9Page, a10Page);
                // Only the first page is active. Pages get Index values 0, 1, 2 and so on in
                // document order.
                a10Page.Add(new XElement("IsActive", index == 0));
                a10Page.Add(new XElement("CompositeSessionContainerSetNumber", 0));
                a10Page.Add(new XElement("Index", index));
                a10Page.Add(new XElement("IsPinned", false));
                a10Page.Add(new XElement("IsVisible", true));
                // Only the first page's identity is written into the workbook layout.
                if (index == 0)
                {
                    AssignWorkbookWithActivePageIdentifier(workbookElement.Element("SerializedLayout"),
                        a10Page.Element("Identity"));
                }

                pageElements.Add(a10Page);
                index++;
            }
        }

        /// <summary>
        /// Converts each Atlas 9 parameter option into a ModelProperty under parentElement's
        /// Properties, then applies the display-type rules. YScaleLocation is held back so it can
        /// be written knowing YScaleVisible.
        /// </summary>
        private void ProcessParameterProperties(XElement element, XElement parentElement,
            string optionNodeName)
        {
            // Atlas 9 has a separate property YScaleVisible that is dependent on the visibility of YScaleLocation. Our setting of YScaleLocation
            // needs to be after the setting of YScaleVisible. So, cache YScaleLocation, and proceed to the next attribute.
            // Once we know the value of YScaleVisible, then set YScaleLocation appropriately if needed.
            XElement cachedYScaleLocationOption = null;

            // Cleared for each parameter so one parameter's visibility does not leak into the
            // next.
            isYScaleVisible = false;
            var isA9YScaleVisiblePropertySet = false;

            var options =
                element.Descendants(optionNodeName);
            foreach (var option in options)
            {
                // Looked up on every pass. Properties must already exist on parentElement, as
                // AddParameters ensures.
                var properties = parentElement.Element("Properties");
                var a10ParameterModelProperty = new XElement("ModelProperty");

                // A MULTI value skips the YScale handling and the merge check and goes straight to
                // the multi-value helper.
                if (option.Attribute("Value").Value.ToUpper() == "MULTI")
                {
                    ParameterPropertiesHelper.ProcessMultiProperty(option, a10ParameterModelProperty);
                }
                else
                {
                    var propertyName = option.Attribute("Name").Value;
                    var propertyValue = option.Attribute("Value").Value;
                    // Both YScale checks compare upper-cased names, so "yScaleLocation" is matched
                    // as well.
                    if (propertyName.ToUpper() == "YSCALELOCATION")
                    {
                        // A copy is held back until YScaleVisible has been seen or the options
                        // end, and is then written with the known visibility.
                        cachedYScaleLocationOption = new XElement(option);
                        continue;
                    }

                    if (propertyName.ToUpper() == "YSCALEVISIBLE")
                    {
                        isA9YScaleVisiblePropertySet = true;
                        if (propertyValue.ToUpper() == "TRUE")
                        {
                            isYScaleVisible = true;
                        }
                    }

                    // Is overwritten as the out argument of ShouldWeMergeProperty below.
                    var toMergePropertyName = string.Empty;
                    
                    // This branch fires on the first option processed after YScaleVisible while a
                    // location is cached. It writes the cached location as its own ModelProperty,
                    // and the current option is then converted as usual.
                    if (isA9YScaleVisiblePropertySet && cachedYScaleLocationOption != null)
                    {
                        // This is Atlas 9 YScaleLocation attribute, and Atlas 9 YScaleVisible has been set.  
                        AddCachedYScaleLocationProperty(cachedYScaleLocationOption, properties);
                        // When YScaleLocation came before YScaleVisible, the flush happens in the
                        // YScaleVisible pass itself and is written ahead of it. For
                        // [YScaleLocation=Left, Color=Red, YScaleVisible=True], Color is added,
                        // then Location with visibility true, then YScaleVisible. When
                        // YScaleVisible comes first, the next non-MULTI option after the location
                        // flushes it.
                        cachedYScaleLocationOption = null;
                        isA9YScaleVisiblePropertySet = false;
                    }

                    // A merged option changes an existing property, so a10ParameterModelProperty
                    // stays empty and is not added below.
                    if (ParameterPropertiesHelper.ShouldWeMergeProperty(currentDisplayType, propertyName,
                                 out toMergePropertyName))
                    {
                        ParameterPropertiesHelper.MergeParameterProperties(toMergePropertyName, option,
                            properties);
                    }
                    else
                    {
                        ParameterPropertiesHelper.AddParameterProperty(option,
                            a10ParameterModelProperty,
                            false);
                    }
                }

                // Empty results and properties already present are not added, so a repeated option
                // produces one ModelProperty.
                if (!a10ParameterModelProperty.IsEmpty &&
                    !ParameterPropertiesHelper.ContainsModelProperty(properties, a10ParameterModelProperty))
                {
                    properties?.Add(a10ParameterModelProperty);
                }
            }

            // A location still cached here came last or had no YScaleVisible at all. It is written
            // with isYScaleVisible, which is false if no YScaleVisible option set it.
            if (cachedYScaleLocationOption != null)
            {
                AddCachedYScaleLocationProperty(cachedYScaleLocationOption, parentElement.Element("Properties"));
            }

            // Runs after every option is converted, so it sees the final ShowCriticalLimits value.
            ModifyParametersBasedOffExistingParameters(parentElement.Element("Properties"));
        }

        /// <summary>
        /// Converts the held-back YScaleLocation option with the visibility known so far and adds
        /// it unless it is empty or already present.
        /// </summary>
        private void AddCachedYScaleLocationProperty(XElement cachedYScaleLocationOption, XElement properties)
        {
            var a10YScaleLocationProperty = new XElement("ModelProperty");
            ParameterPropertiesHelper.AddParameterProperty(cachedYScaleLocationOption,
                a10YScaleLocationProperty,
                isYScaleVisible);
            if (!a10YScaleLocationProperty.IsEmpty &&
                !ParameterPropertiesHelper.ContainsModelProperty(properties, a10YScaleLocationProperty))
            {
                properties?.Add(a10YScaleLocationProperty);
            }
        }

        /// <summary>
        /// Builds an Atlas 9 style DisplayOption "UseZAxis" = "true" and sends it through the same
        /// helper as real options, so it is converted like any imported display option.
        /// </summary>
        private void SetDisplayPropertyZAxis(XElement displayElement)
        {
            var zAxisProperty = new XElement("DisplayOption",
                new XAttribute("Name", "UseZAxis"),
                new XAttribute("Value", "true")
            );
            DisplayPropertiesHelper.AddDisplayProperty(currentDisplayType, zAxisProperty, displayElement.Element("Properties"));
        }

        /// <summary>
        /// For scatterplots, walks the parameter sets in order. It remembers the colour of the set
        /// whose AxisType is X and exchanges it with the colour of the next Y set. A Z set turns on
        /// the display's z-axis property.
        /// </summary>
        private void SwapAxisColours(XElement displayElement)
        {
            try
            {
                // First() throws when no ParameterSets exist, and the catch below logs that.
                var parameterSetsElement = displayElement.Descendants("ParameterSets").First();
                XElement colorProperty = null;
                foreach (var parameterSetsModel in parameterSetsElement.Descendants("ParameterSetModel"))
                {
                    var parametersElement = parameterSetsModel.Descendants("Parameters").First();
                    var colorPropertyElement = parametersElement.Descendants("ParameterModel").Descendants("Properties")
                        .Descendants("ModelProperty")
                        .FirstOrDefault(x => x.Element("PropertyName").Value == "Color");
                    var axisPropertyElement = parametersElement.Descendants("ParameterModel").Descendants("Properties")
                        .Descendants("ModelProperty").FirstOrDefault(x =>
                            x.Element("PropertyName").Value == "AxisType");
                    if (axisPropertyElement != null)
                    {
                        if (axisPropertyElement.Element("CurrentValue").Value == "X")
                        {
                            // Holds the X set's colour property until a Y set is found.
                            colorProperty = colorPropertyElement;
                        }
                        else if (axisPropertyElement.Element("CurrentValue").Value == "Y")
                        {
                            // The two colours trade places in all three value elements. With X Red
                            // and Y Blue, X ends Blue and Y ends Red.
                            var newColorPropertyElement = colorPropertyElement;
                            var newColorPropertyElementValue =
                                newColorPropertyElement.Element("CurrentValue").Value;
                            var priorColorPropertyElementValue = colorProperty.Element("CurrentValue").Value;
                            colorProperty.Element("CurrentValue").Value =
                                colorProperty.Element("CurrentValueByType").Value =
                                    colorProperty.Element("OriginalValueByType").Value = newColorPropertyElementValue;
                            newColorPropertyElement.Element("CurrentValue").Value =
                                newColorPropertyElement.Element("CurrentValueByType").Value =
                                    newColorPropertyElement.Element("OriginalValueByType").Value =
                                        priorColorPropertyElementValue;
                        }
                        else if (axisPropertyElement.Element("CurrentValue").Value == "Z")
                        {
                            // Each Z-axis parameter set adds a UseZAxis display property.
                            SetDisplayPropertyZAxis(displayElement);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure ends the walk. Swaps already made before it stay in place.
                logger.Error("Atlas 9 Input: unable to swap scatterplot axis colours. Error: {0}", e.Message);
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and throws ArgumentException for a name not defined in T,
        /// or when T is not an enum type, since T has no constraint.
        /// </summary>
        private T ToEnum<T>(string str)
        {
            return (T) Enum.Parse(typeof(T), str);
        }
    }
}
