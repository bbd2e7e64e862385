/*
 * A disposable file stream adapter adding Close and ranged byte writes.
 */
using System;

namespace RENVINIX.Atlas.Api
{
    public interface IFileStreamAdapter : IStreamAdapter, IDisposable
    {
        void Close();

        void Write(byte[] buffer, int offset, int count);
    }
}
