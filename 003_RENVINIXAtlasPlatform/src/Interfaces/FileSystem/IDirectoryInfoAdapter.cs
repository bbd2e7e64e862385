/*
 * Read-only view of one folder's name, path and modification time.
 */
using System;

namespace RENVINIX.Atlas.Api
{
    public interface IDirectoryInfoAdapter
    {
        DateTime DateModified { get; }

        string Name { get; }

        string Path { get; }
    }
}
