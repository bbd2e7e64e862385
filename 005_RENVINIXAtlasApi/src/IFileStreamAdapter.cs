using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// An open file; disposing it closes the file.
    /// </summary>
    public interface IFileStreamAdapter : IStreamAdapter, IDisposable
    {
    }
}
