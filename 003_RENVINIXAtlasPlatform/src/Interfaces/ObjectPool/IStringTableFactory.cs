/*
 * A factory whose Create method returns an IStringTable.
 */
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Interfaces.ObjectPool
{
    internal interface IStringTableFactory
    {
        IStringTable Create();
    }
}
