/*
 * A disposable line writer with explicit Flush and Close.
 */
using System;

namespace RENVINIX.Atlas.Api
{
    public interface IStreamWriterAdapter : IDisposable
    {
        void Close();

        void Flush();

        void WriteLine(string value);
    }
}
