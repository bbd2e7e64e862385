/*
 * Lists kinds of session storage or service; FileSession is the zero default, and members from
 * Database onward take the values 4 to 9.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public enum SessionType
    {
        FileSession,
        SQLite,
        SQLRace,
        Service,
        // Names other versions use.
        Database = 4,
        DatabaseSession = 5,
        File = 6,
        LiveServer = 7,
        OpenSessionFile = 8,
        WindowCapture = 9
    }
}
