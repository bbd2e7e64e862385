/*
 * Lists the kinds of source a session can come from, with Unknown as the zero default.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public enum SessionSourceType
    {
        Unknown,
        Ssn,
        SsnDb,
        Ssn2,
        SQLRace,
        Rta,
        // Names other versions use.
        Database = 6,
        DatabaseFile = 7,
        File = 8,
        LiveAssociate = 9
    }
}
