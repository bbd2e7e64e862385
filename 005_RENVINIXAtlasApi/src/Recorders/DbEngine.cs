/*
 * Lists database engine kinds; None is zero, the default, and each member has its own value from 0
 * to 5.
 */
namespace RENVINIX.Atlas.Api.Recorders
{
    public enum DbEngine
    {
        None = 0,
        SQLServer = 1,
        SqLite = 2,
        // Names other versions use.
        MsSqlServer = 3,
        Sqlite = 4,
        Unknown = 5
    }
}
