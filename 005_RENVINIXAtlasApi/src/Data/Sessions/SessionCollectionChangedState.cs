/*
 * Marks the phases of a session collection change, with before and after states for both adding
 * and removing.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public enum SessionCollectionChangedState
    {
        Adding,
        Added,
        Removing,
        Removed,
        // Names other versions use.
        SessionAdded = 4,
        SessionRemoved = 5
    }
}
