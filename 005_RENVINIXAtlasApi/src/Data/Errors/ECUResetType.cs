/*
 * Two reset kinds; Session is 0, so it is the default value.
 */
namespace RENVINIX.Atlas.Api.Data.Errors
{
    public enum ECUResetType
    {
        Session,
        Lap
    }
}
