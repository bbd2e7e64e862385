using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// Writes text lines to a stream.
    /// </summary>
    public interface IStreamWriterAdapter : IDisposable
    {
        void Close();

        void Flush();

        void WriteLine(string value);
    }
}
