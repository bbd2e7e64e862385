/*
 * Reads displays, pages and workbooks from XML strings, and workbooks from a file stream as well.
 * It writes a workbook to a text writer adapter, and InitialiseSerialiser takes the object type.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.Interfaces;

// This abstraction adapts 'XmlSerializer'.
internal interface IXmlSerializerAdapter
{
    Display DeserialiseDisplay(string displayXml);
    Page DeserialisePage(string pageXml);
    Workbook DeserialiseWorkbook(IFileStreamAdapter fileStream);
    Workbook DeserialiseWorkbook(string workbookXml);
    void InitialiseSerialiser(Type objectType);
    void Serialize(ITextWriterAdapter textWriter, Workbook workbook);
}
