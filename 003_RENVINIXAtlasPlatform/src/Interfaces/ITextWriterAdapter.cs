/*
 * Wraps a stream writer: set it up for a file name, get it, and close it.
 */
using System.IO;

namespace RENVINIX.Atlas.Platform.Interfaces;

internal interface ITextWriterAdapter
{
    void Close();
    StreamWriter GetStreamWriter();
    void InitialiseStreamWriter(string fileName);
}
