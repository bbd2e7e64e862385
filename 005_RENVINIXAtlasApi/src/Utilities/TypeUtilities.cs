/*
 * Interns a string through the runtime pool and passes null through unchanged.
 */
namespace RENVINIX.Atlas.Api.Utilities
{
    public static class TypeUtilities
    {
        public static string SafeIntern(string value) => value is null ? null : string.Intern(value);
    }
}
