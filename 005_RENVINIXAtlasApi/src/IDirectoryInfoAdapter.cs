using System;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// A folder as the folder browsers list it.
    /// </summary>
    public interface IDirectoryInfoAdapter
    {
        DateTime DateModified { get; }

        string Name { get; }

        string Path { get; }
    }
}
